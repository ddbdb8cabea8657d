namespace Bravaza.Model.Database
{
    /// <summary>
    /// Marks a class that keeps one table of the local database. The table is created through the
    /// class's static CreateTable when the database is new, and opened through its constructor
    /// when the database already exists.
    /// </summary>
    public interface ITable
    {
    }
}
