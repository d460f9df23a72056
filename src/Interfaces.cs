/// <summary>
/// A table row that an importer fills from a sheet row.
/// </summary>
public interface IDataTemplete
{
    bool IsEmpty { get; set; }
    void DeSerialize(object[] content);
}

/// <summary>
/// A table asset that an importer fills with rows.
/// </summary>
public interface IDataCollectionTemplete
{
    System.Type GetContenType();
    void ConvertToContentList(System.Collections.Generic.List<IDataTemplete> contents);
}

/// <summary>
/// Receives the game screen's touch input.
/// </summary>
public interface InputInterface
{
    void InputOnMouseDown();
    void InputOnMouseUp();
    void InputOnMouseHold();
}

public interface ShootInterface
{
    void StartShoot();
    void CancelShoot();
    void Shoot();
}
