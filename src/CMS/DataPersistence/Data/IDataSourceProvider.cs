namespace CMS.DataPersistence.Data;

/// <summary>
/// A data source, known by the name of its database kind; the caller hands it in.
/// </summary>
public interface IDataSourceProvider
{
    string Name { get; }
}
