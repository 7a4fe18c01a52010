/*
 * Writes batches of rows into a SQL target as multi-row INSERT statements. The base class compiles
 * each batch's VALUES part, and this class supplies the header with the quoted column list. When
 * IsSqlServer is set, the batch is wrapped in IDENTITY_INSERT toggles. The batch is then run on
 * the target connection and returned with its SQL and execution result.
 */
using System.Collections.Generic;
using System.Data;
using Ao.Stock.Querying;
using Ao.Stock.Mirror;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace Ao.Stock.Kata.Copying
{
    internal class InternalSQLMirrorCopy : SQLMirrorCopy
    {
        /// <summary>
        /// Built on the first header request and reused after that, so Names must not change once
        /// copying starts.
        /// </summary>
        private string nameJoin;

        public InternalSQLMirrorCopy(IDataReader dataReader, IQueryTranslateResult queryTranslateResult, SQLMirrorTarget target, IMethodWrapper methodWrapper)
            : base(dataReader, queryTranslateResult, target, methodWrapper)
        {
        }

        public InternalSQLMirrorCopy(IDataReader dataReader, IQueryTranslateResult queryTranslateResult, SQLMirrorTarget target, IMethodWrapper methodWrapper, int batchSize)
            : base(dataReader, queryTranslateResult, target, methodWrapper, batchSize)
        {
        }

        public bool IsSqlServer { get; set; }

        protected override string GetInsertHeader()
        {
            // With Names a and b, this gives "(" plus each name quoted by the wrapper and joined
            // by commas, plus ")".
            nameJoin ??= "(" + string.Join(',', Names.Select(x => MethodWrapper.Quto(x))) + ")";
            return "INSERT INTO " + Target.Named + nameJoin + " VALUES ";
        }

        protected override async Task<RowWriteResult<string>> WriteAsync(IEnumerable<IEnumerable<object>> datas, bool storeWriteResult)
        {
            var insertValuesSQL = CompileInsertScript(datas);
            // A null script means there is nothing to insert, so no command is sent.
            if (insertValuesSQL==null)
            {
                return RowWriteResult<string>.Empty;
            }

            if (IsSqlServer)
            {
                // This lets explicit values go into identity columns, and the script turns the
                // setting off again at its end.
                insertValuesSQL = "SET IDENTITY_INSERT "+Target.Named + " ON;\n" + insertValuesSQL + "\n;SET IDENTITY_INSERT " + Target.Named + " OFF;";
            }
            var executedResult = await Target.Connection.ExecuteNonQueryAsync(insertValuesSQL);

            return new RowWriteResult<string>(Names, new[] { new QueryTranslateResult(insertValuesSQL) }, executedResult);
        }
    }
}
