/*
 * Flag values naming the database object kinds to sync, which can be combined bitwise.
 */
namespace Ao.Stock.Kata.Copying;

[Flags]
public enum SqlSyncTypes
{
    Tables = 1,
    StoredProcedures = 1 << 1,
    Views = 1 << 2,
    Users = 1 << 3,
    Schemas = 1 << 4,
    All = Tables | StoredProcedures | Views | Users | Schemas
}
