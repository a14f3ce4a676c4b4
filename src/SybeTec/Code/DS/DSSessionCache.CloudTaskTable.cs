namespace SybeTec.Code.DS {
    using System;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DSSessionCache : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class CloudTaskDataTable : global::System.Data.TypedTableBase<CloudTaskRow> {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int a) {
                return ResourceManager2.StringTable.RKbMAHmicU(a);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTableName(object a, object d) => ((global::System.Data.DataTable)a).TableName = (string)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void BeginTableInit(object a) => ((global::System.Data.DataTable)a).BeginInit();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EndTableInit(object a) => ((global::System.Data.DataTable)a).EndInit();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTableName(object a) => ((global::System.Data.DataTable)a).TableName;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool GetCaseSensitive(object a) => ((global::System.Data.DataTable)a).CaseSensitive;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSet(object a) => ((global::System.Data.DataTable)a).DataSet;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool GetDataSetCaseSensitive(object a) => ((global::System.Data.DataSet)a).CaseSensitive;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetCaseSensitive(object a, bool d) => ((global::System.Data.DataTable)a).CaseSensitive = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetLocale(object a) => ((global::System.Data.DataTable)a).Locale;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetLocale(object a) => ((global::System.Data.DataSet)a).Locale;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool NotEqualStrings(object a, object d) {
                return (string)a != (string)d;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetLocale(object a, object d) => ((global::System.Data.DataTable)a).Locale = (global::System.Globalization.CultureInfo)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetNamespace(object a) => ((global::System.Data.DataTable)a).Namespace;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetNamespace(object a) => ((global::System.Data.DataSet)a).Namespace;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetNamespace(object a, object d) => ((global::System.Data.DataTable)a).Namespace = (string)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetPrefix(object a) => ((global::System.Data.DataTable)a).Prefix;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetPrefix(object a, object d) => ((global::System.Data.DataTable)a).Prefix = (string)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetMinimumCapacity(object a) => ((global::System.Data.DataTable)a).MinimumCapacity;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMinimumCapacity(object a, int d) => ((global::System.Data.DataTable)a).MinimumCapacity = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRows(object a) => ((global::System.Data.DataTable)a).Rows;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetRowCount(object a) => ((global::System.Data.InternalDataCollectionBase)a).Count;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRowAt(object a, int d) => ((global::System.Data.DataRowCollection)a)[d];
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CombineDelegates(object a, object d) {
                return global::System.Delegate.Combine((global::System.Delegate)a, (global::System.Delegate)d);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object RemoveDelegate(object a, object d) {
                return global::System.Delegate.Remove((global::System.Delegate)a, (global::System.Delegate)d);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddRow(object a, object d) => ((global::System.Data.DataRowCollection)a).Add((global::System.Data.DataRow)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object NewRow2(object a) => ((global::System.Data.DataTable)a).NewRow();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetRowItemArray(object a, object d) => ((global::System.Data.DataRow)a).ItemArray = (object[])d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object FindRow(object a, object d) => ((global::System.Data.DataRowCollection)a).Find((object[])d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CloneTableSchema(object a) => ((global::System.Data.DataTable)a).Clone();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeColumns(object a) => ((CloudTaskDataTable)a).InitClass();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetColumns(object a) => ((global::System.Data.DataTable)a).Columns;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetColumnByName(object a, object d) => ((global::System.Data.DataColumnCollection)a)[(string)d];
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.Type GetTableType(global::System.RuntimeTypeHandle a) {
                return global::System.Type.GetTypeFromHandle(a);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddColumn(object a, object d) => ((global::System.Data.DataColumnCollection)a).Add((global::System.Data.DataColumn)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetConstraints(object a) => ((global::System.Data.DataTable)a).Constraints;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddConstraint(object a, object d) => ((global::System.Data.ConstraintCollection)a).Add((global::System.Data.Constraint)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetAllowDBNull(object a, bool d) => ((global::System.Data.DataColumn)a).AllowDBNull = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetUnique(object a, bool d) => ((global::System.Data.DataColumn)a).Unique = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowChanged(object a, object d) => ((CloudTaskDataTable)a).OnRowChanged((global::System.Data.DataRowChangeEventArgs)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetEventRow(object a) => ((global::System.Data.DataRowChangeEventArgs)a).Row;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.Data.DataRowAction GetEventAction(object a) => ((global::System.Data.DataRowChangeEventArgs)a).Action;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InvokeRowChangeHandler(object a, object d, object e) => ((CloudTaskRowChangeEventHandler)a).Invoke(d, (CloudTaskRowChangeEvent)e);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowChanging(object a, object d) => ((CloudTaskDataTable)a).OnRowChanging((global::System.Data.DataRowChangeEventArgs)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowDeleted(object a, object d) => ((CloudTaskDataTable)a).OnRowDeleted((global::System.Data.DataRowChangeEventArgs)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowDeleting(object a, object d) => ((CloudTaskDataTable)a).OnRowDeleting((global::System.Data.DataRowChangeEventArgs)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RemoveRow(object a, object d) => ((global::System.Data.DataRowCollection)a).Remove((global::System.Data.DataRow)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetSchemaAnyNamespace(object a, object d) => ((global::System.Xml.Schema.XmlSchemaAny)a).Namespace = (string)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMinOccurs(object a, decimal d) => ((global::System.Xml.Schema.XmlSchemaParticle)a).MinOccurs = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMaxOccurs(object a, decimal d) => ((global::System.Xml.Schema.XmlSchemaParticle)a).MaxOccurs = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetProcessContents(object a, global::System.Xml.Schema.XmlSchemaContentProcessing d) => ((global::System.Xml.Schema.XmlSchemaAny)a).ProcessContents = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSchemaItems(object a) => ((global::System.Xml.Schema.XmlSchemaGroupBase)a).Items;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int AddSchemaObject(object a, object d) => ((global::System.Xml.Schema.XmlSchemaObjectCollection)a).Add((global::System.Xml.Schema.XmlSchemaObject)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetAttributeName(object a, object d) => ((global::System.Xml.Schema.XmlSchemaAttribute)a).Name = (string)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetAttributeFixedValue(object a, object d) => ((global::System.Xml.Schema.XmlSchemaAttribute)a).FixedValue = (string)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetComplexTypeAttributes(object a) => ((global::System.Xml.Schema.XmlSchemaComplexType)a).Attributes;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetComplexTypeParticle(object a, object d) => ((global::System.Xml.Schema.XmlSchemaComplexType)a).Particle = (global::System.Xml.Schema.XmlSchemaParticle)d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetSchema(object a) => ((DSSessionCache)a).GetSchemaSerializable();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTargetNamespace(object a) => ((global::System.Xml.Schema.XmlSchema)a).TargetNamespace;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ContainsSchema(object a, object d) => ((global::System.Xml.Schema.XmlSchemaSet)a).Contains((string)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteSchema(object a, object d) => ((global::System.Xml.Schema.XmlSchema)a).Write((global::System.IO.Stream)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSchemasByNamespace(object a, object d) => ((global::System.Xml.Schema.XmlSchemaSet)a).Schemas((string)d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSchemaEnumerator(object a) => ((global::System.Collections.IEnumerable)a).GetEnumerator();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetCurrentItem(object a) => ((global::System.Collections.IEnumerator)a).Current;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetStreamLength(object a, long d) => ((global::System.IO.Stream)a).SetLength(d);
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetStreamLength(object a) => ((global::System.IO.Stream)a).Length;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetStreamPosition(object a, long d) => ((global::System.IO.Stream)a).Position = d;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetStreamPosition(object a) => ((global::System.IO.Stream)a).Position;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadStreamByte(object a) => ((global::System.IO.Stream)a).ReadByte();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool MoveNextItem(object a) => ((global::System.Collections.IEnumerator)a).MoveNext();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void CloseStream(object a) => ((global::System.IO.Stream)a).Close();
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object AddSchema(object a, object d) => ((global::System.Xml.Schema.XmlSchemaSet)a).Add((global::System.Xml.Schema.XmlSchema)d);

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                DSSessionCache ds = new DSSessionCache();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = ((string)(GetResourceString(129138)));
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = ((string)(GetResourceString(129206)));
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = ((string)(GetResourceString(129292)));
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = ((string)(GetResourceString(129314)));
                attribute2.FixedValue = ((string)(GetResourceString(134120)));
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                    try {
                        global::System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                            s2.SetLength(0);
                            schema.Write(s2);
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
    }
}
