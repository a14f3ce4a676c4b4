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
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetAppnameColumn(object a)
            {
                return ((CloudTaskDataTable)a).appnameColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetOtherColumn(object a)
            {
                return ((CloudTaskDataTable)a).otherColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSendcountColumn(object a)
            {
                return ((CloudTaskDataTable)a).sendcountColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSendTrueCountColumn(object a)
            {
                return ((CloudTaskDataTable)a).send_true_countColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSendFalseCountColumn(object a)
            {
                return ((CloudTaskDataTable)a).send_false_countColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetOpennameColumn(object a)
            {
                return ((CloudTaskDataTable)a).opennameColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetOperatornameColumn(object a)
            {
                return ((CloudTaskDataTable)a).operatornameColumn;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsColumnNull(object a, object d)
            {
                return ((global::System.Data.DataRow)a).IsNull((global::System.Data.DataColumn)d);
            }
    }
    }
}
