/*
 * Nested in the CloudTaskRow data row, these static helpers fetch the columns of a
 * CloudTaskDataTable and test row cells for null, all through untyped object parameters. Each
 * getter casts its argument to CloudTaskDataTable and returns one column field as an object. A
 * caller can pass that result, along with a row, to IsColumnNull to learn whether that cell holds
 * a null value. No state is kept between calls.
 */
namespace SybeTec.Code.DS {
    using System;
    using System.Data;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data.SQLite;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DSSessionCache : global::System.Data.DataSet {
        public partial class CloudTaskRow : global::System.Data.DataRow {
                    /// <summary>
                    /// NoInlining makes the JIT keep each helper as a separate method call instead
                    /// of merging it into the caller; every helper here carries the same attribute.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetAppnameColumn(object table)
            {
                // If the table is of another type, the cast throws InvalidCastException; if it is
                // null, reading the field throws NullReferenceException.
                return ((CloudTaskDataTable)table).appnameColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetOtherColumn(object table)
            {
                return ((CloudTaskDataTable)table).otherColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSendcountColumn(object table)
            {
                return ((CloudTaskDataTable)table).sendcountColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSendTrueCountColumn(object table)
            {
                return ((CloudTaskDataTable)table).send_true_countColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSendFalseCountColumn(object table)
            {
                return ((CloudTaskDataTable)table).send_false_countColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetOpennameColumn(object table)
            {
                return ((CloudTaskDataTable)table).opennameColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetOperatornameColumn(object table)
            {
                return ((CloudTaskDataTable)table).operatornameColumn;
            }

            /// <summary>
            /// Takes the row and column as objects, so callers can combine it with a getter above,
            /// for example IsColumnNull(row, GetSendcountColumn(row.Table)) to check the send count
            /// cell of one row.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsColumnNull(object row, object column)
            {
                // Both casts throw InvalidCastException on a wrong type, and DataRow.IsNull
                // rejects a column that does not belong to the row's table.
                return ((global::System.Data.DataRow)row).IsNull((global::System.Data.DataColumn)column);
            }
    }
    }
}
