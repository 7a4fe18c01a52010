/*
 * Tests which visitor a provider name produces, the error for an unknown name, and MigratorField's
 * equality, text form and null checks.
 */
using Ao.Stock.Kata;
using CMS.DataPersistence.Data;
using SqlKata;
using SqlKata.Compilers;

namespace CMS.DataPersistence.SQL.Sqlkata.Tests;

public class VisitorAndFieldTests
{
    /// <summary>
    /// The only member is the name that picks the visitor.
    /// </summary>
    private record Provider(string Name) : IDataSourceProvider;

    [Fact]
    public void MysqlAndMariaDbShareTheMysqlVisitor()
    {
        var query = new Query("items");
        // The mixed-case "MariaDB" checks that name matching ignores case.
        foreach (var name in new[] { "mysql", "MariaDB" })
        {
            var visitor = Assert.IsType<KataMetadataVisitor>(new Provider(name).GetMetadataVisitor(query));
            Assert.Same(query, visitor.Query);
            Assert.IsType<MySqlCompiler>(visitor.Compiler);
        }
        Assert.IsType<SqlServerCompiler>(((KataMetadataVisitor)new Provider("sqlserver").GetMetadataVisitor(query)).Compiler);
    }

    [Fact]
    public void UnknownProviderNameThrowsWithThatName()
    {
        var error = Assert.Throws<NotSupportedException>(() => new Provider("oracle").GetMetadataVisitor(new Query("items")));
        // The exception message is exactly the unknown provider name.
        Assert.Equal("oracle", error.Message);
    }

    [Fact]
    public void MigratorFieldsCompareByIdAndName()
    {
        // Equality needs both Id and Name to match, and Name is compared case-sensitively, since
        // "a" and "A" differ.
        var field = new MigratorField("1", "a");
        Assert.True(field == new MigratorField("1", "a"));
        Assert.True(field != new MigratorField("1", "A"));
        Assert.True(field != new MigratorField("2", "a"));
        // The text form is {Id:…, Name:…} with the values unquoted.
        Assert.Equal("{Id:1, Name:a}", field.ToString());
    }

    [Fact]
    public void MigratorFieldRejectsNullIdOrName()
    {
        // Either a null Id or a null Name throws in the constructor.
        Assert.Throws<ArgumentNullException>(() => new MigratorField(null, "a"));
        Assert.Throws<ArgumentNullException>(() => new MigratorField("1", null));
    }
}
