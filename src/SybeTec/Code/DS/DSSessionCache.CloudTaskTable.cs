/*
 * Builds the XML schema type used when the cloud-task table of the session-cache dataset is
 * serialized, and provides a set of static helpers that cast object arguments and forward each
 * call to one DataTable, DataSet, row, column, XML-schema, delegate or Stream member.
 * GetTypedTableSchema creates a complex type holding two wildcard elements and two fixed-value
 * attributes. It then takes the dataset's serializable schema and adds it to the caller's schema
 * set, unless a schema with the same target namespace already there passes a length check and a
 * byte-by-byte scan. The helpers hold no state and need no call order. GetTypedTableSchema uses
 * members directly and calls only GetResourceString among them.
 */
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
            /// <summary>
            /// Passes the integer key to ResourceManager2.StringTable.RKbMAHmicU and returns the
            /// result untyped. Callers cast it to string, so a result of another type throws
            /// InvalidCastException at that cast rather than here. NoInlining, on this and every
            /// other helper in the class, stops the JIT from inlining the method, so each helper
            /// keeps its own stack frame.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int a) {
                return ResourceManager2.StringTable.RKbMAHmicU(a);
            }
            
            /// <summary>
            /// Each helper below follows one rule: it casts its object arguments to the expected
            /// type and makes a single member call. An argument of the wrong type throws
            /// InvalidCastException, and a null target throws NullReferenceException when the
            /// member is reached. The value argument is cast with (string), and a null value passes
            /// through that cast unchanged.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTableName(object table, object value) => ((global::System.Data.DataTable)table).TableName = (string)value;
            
            /// <summary>
            /// BeginInit and EndInit form a pair. Call this helper before a batch of schema or
            /// property changes, and call EndTableInit when the batch is done.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void BeginTableInit(object table) => ((global::System.Data.DataTable)table).BeginInit();
            
            /// <summary>
            /// Closes the initialization started through BeginTableInit. Without that earlier call,
            /// there is no open batch for this call to end.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EndTableInit(object table) => ((global::System.Data.DataTable)table).EndInit();
            
            /// <summary>
            /// Returns the name boxed as object, so callers must cast it back to string.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTableName(object table) => ((global::System.Data.DataTable)table).TableName;
            
            /// <summary>
            /// Reads the table's own CaseSensitive flag. GetDataSetCaseSensitive reads the owning
            /// dataset's flag, so callers can compare the two.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool GetCaseSensitive(object table) => ((global::System.Data.DataTable)table).CaseSensitive;
            
            /// <summary>
            /// Returns null when the table has not been added to a DataSet. Passing that null to
            /// GetDataSetCaseSensitive, GetDataSetLocale or GetDataSetNamespace then throws
            /// NullReferenceException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSet(object table) => ((global::System.Data.DataTable)table).DataSet;
            
            /// <summary>
            /// Takes the dataset itself rather than a table, typically the value returned by
            /// GetDataSet.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool GetDataSetCaseSensitive(object dataSet) => ((global::System.Data.DataSet)dataSet).CaseSensitive;
            
            /// <summary>
            /// The value is a plain bool, so no cast can fail on it. Only the table argument is
            /// cast.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetCaseSensitive(object table, bool value) => ((global::System.Data.DataTable)table).CaseSensitive = value;
            
            /// <summary>
            /// Returns the table's CultureInfo boxed as object. SetLocale expects the same type
            /// back.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetLocale(object table) => ((global::System.Data.DataTable)table).Locale;
            
            /// <summary>
            /// Takes the dataset, not a table, and returns its CultureInfo boxed as object.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetLocale(object dataSet) => ((global::System.Data.DataSet)dataSet).Locale;
            
            /// <summary>
            /// Both sides are cast to string, so != compares text ordinally rather than comparing
            /// references. For example, "a" and "A" give true, two nulls give false, and null
            /// against "" gives true. A non-string argument throws InvalidCastException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool NotEqualStrings(object left, object right) {
                return (string)left != (string)right;
            }
            
            /// <summary>
            /// The value must be a CultureInfo or null. Any other object throws
            /// InvalidCastException before the table is touched.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetLocale(object table, object value) => ((global::System.Data.DataTable)table).Locale = (global::System.Globalization.CultureInfo)value;
            
            /// <summary>
            /// Reads the table's XML namespace. GetDataSetNamespace reads the dataset's namespace
            /// for comparison.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetNamespace(object table) => ((global::System.Data.DataTable)table).Namespace;
            
            /// <summary>
            /// Takes the dataset, not a table, and returns its Namespace as object.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetNamespace(object dataSet) => ((global::System.Data.DataSet)dataSet).Namespace;
            
            /// <summary>
            /// Writes the table's XML namespace. A non-string value throws at the cast.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetNamespace(object table, object value) => ((global::System.Data.DataTable)table).Namespace = (string)value;
            
            /// <summary>
            /// Returns the XML prefix used for the table, boxed as object.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetPrefix(object table) => ((global::System.Data.DataTable)table).Prefix;
            
            /// <summary>
            /// Writes the XML prefix. A non-string value throws at the cast.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetPrefix(object table, object value) => ((global::System.Data.DataTable)table).Prefix = (string)value;
            
            /// <summary>
            /// MinimumCapacity is the starting row count the table reserves room for.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetMinimumCapacity(object table) => ((global::System.Data.DataTable)table).MinimumCapacity;
            
            /// <summary>
            /// The int is forwarded as given, so any range check belongs to DataTable itself.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMinimumCapacity(object table, int value) => ((global::System.Data.DataTable)table).MinimumCapacity = value;
            
            /// <summary>
            /// Returns the live DataRowCollection, not a copy. Rows added or removed later show up
            /// through this reference.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRows(object table) => ((global::System.Data.DataTable)table).Rows;
            
            /// <summary>
            /// The cast is to InternalDataCollectionBase, the base of DataRowCollection and
            /// DataColumnCollection, so this works on the result of GetRows or GetColumns. An empty
            /// table gives 0.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetRowCount(object collection) => ((global::System.Data.InternalDataCollectionBase)collection).Count;
            
            /// <summary>
            /// Valid indexes run from 0 to Count - 1, as returned by GetRowCount. Any index outside
            /// that range throws from the collection indexer.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRowAt(object rows, int index) => ((global::System.Data.DataRowCollection)rows)[index];
            
            /// <summary>
            /// Delegate.Combine returns value unchanged when source is null. This lets the first
            /// handler be attached to an empty event field. The result is returned as object, so
            /// the caller must cast it back to the handler type.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CombineDelegates(object source, object value) {
                return global::System.Delegate.Combine((global::System.Delegate)source, (global::System.Delegate)value);
            }
            
            /// <summary>
            /// Delegate.Remove returns source unchanged when value is not in its invocation list,
            /// and returns null once the last handler is removed. Callers must store that result,
            /// because the source delegate itself is not modified.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object RemoveDelegate(object source, object value) {
                return global::System.Delegate.Remove((global::System.Delegate)source, (global::System.Delegate)value);
            }
            
            /// <summary>
            /// Adding a row that already belongs to a table throws. A row built by NewTableRow and
            /// not yet added can be passed here once.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddRow(object rows, object row) => ((global::System.Data.DataRowCollection)rows).Add((global::System.Data.DataRow)row);
            
            /// <summary>
            /// The new row takes its columns from the table but is detached: it is not in Rows
            /// until it is passed to AddRow.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object NewTableRow(object table) => ((global::System.Data.DataTable)table).NewRow();
            
            /// <summary>
            /// The array is matched to columns by position. An array longer than the column count
            /// throws; a shorter one leaves the remaining columns at their defaults.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetRowItemArray(object row, object value) => ((global::System.Data.DataRow)row).ItemArray = (object[])value;
            
            /// <summary>
            /// Find matches the values against the table's primary key columns, in key order. It
            /// returns null when no row matches, and throws when the table has no primary key.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object FindRow(object rows, object keys) => ((global::System.Data.DataRowCollection)rows).Find((object[])keys);
            
            /// <summary>
            /// Clone copies the table's structure, such as columns and constraints, but not its
            /// rows. The result is returned as object.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CloneTableSchema(object table) => ((global::System.Data.DataTable)table).Clone();
            
            /// <summary>
            /// The cast is to CloudTaskDataTable, so any other DataTable throws
            /// InvalidCastException before InitClass on the partial class is reached.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeColumns(object table) => ((CloudTaskDataTable)table).InitClass();
            
            /// <summary>
            /// Returns the live DataColumnCollection of the table.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetColumns(object table) => ((global::System.Data.DataTable)table).Columns;
            
            /// <summary>
            /// Looks up a column by name in the collection returned by GetColumns. The indexer
            /// returns null when no column has that name.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetColumnByName(object columns, object name) => ((global::System.Data.DataColumnCollection)columns)[(string)name];
            
            /// <summary>
            /// Turns a RuntimeTypeHandle, such as the one produced by typeof, back into the Type it
            /// identifies.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.Type GetTableType(global::System.RuntimeTypeHandle handle) {
                return global::System.Type.GetTypeFromHandle(handle);
            }
            
            /// <summary>
            /// Adding a column whose name already exists in the collection throws a
            /// DuplicateNameException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddColumn(object columns, object column) => ((global::System.Data.DataColumnCollection)columns).Add((global::System.Data.DataColumn)column);
            
            /// <summary>
            /// Returns the live ConstraintCollection of the table.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetConstraints(object table) => ((global::System.Data.DataTable)table).Constraints;
            
            /// <summary>
            /// Adding the constraint checks it against the rows already in the table, so existing
            /// data that breaks it makes this call throw.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddConstraint(object constraints, object constraint) => ((global::System.Data.ConstraintCollection)constraints).Add((global::System.Data.Constraint)constraint);
            
            /// <summary>
            /// Setting false makes the column reject DBNull. Rows already in the table must satisfy
            /// the new rule.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetAllowDBNull(object column, bool value) => ((global::System.Data.DataColumn)column).AllowDBNull = value;
            
            /// <summary>
            /// Setting true adds a unique constraint on the column. Duplicate values already
            /// present make the call throw.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetUnique(object column, bool value) => ((global::System.Data.DataColumn)column).Unique = value;
            
            /// <summary>
            /// Casts to CloudTaskDataTable so the protected OnRowChanged can be reached from this
            /// static helper. It forwards the standard row-change args unchanged.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowChanged(object table, object args) => ((CloudTaskDataTable)table).OnRowChanged((global::System.Data.DataRowChangeEventArgs)args);
            
            /// <summary>
            /// Returns the row the change event refers to.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetEventRow(object args) => ((global::System.Data.DataRowChangeEventArgs)args).Row;
            
            /// <summary>
            /// DataRowAction tells which kind of change fired, such as Add, Change or Delete.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.Data.DataRowAction GetEventAction(object args) => ((global::System.Data.DataRowChangeEventArgs)args).Action;
            
            /// <summary>
            /// Both the handler and the args must be the table's own row-change types. A null
            /// handler throws NullReferenceException on Invoke, so check for null before calling.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InvokeRowChangeHandler(object handler, object sender, object args) => ((CloudTaskRowChangeEventHandler)handler).Invoke(sender, (CloudTaskRowChangeEvent)args);
            
            /// <summary>
            /// Calls the protected OnRowChanging, which runs before a row change, unlike
            /// OnRowChanged, which runs after it.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowChanging(object table, object args) => ((CloudTaskDataTable)table).OnRowChanging((global::System.Data.DataRowChangeEventArgs)args);
            
            /// <summary>
            /// Forwards to the protected OnRowDeleted, which runs after a delete.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowDeleted(object table, object args) => ((CloudTaskDataTable)table).OnRowDeleted((global::System.Data.DataRowChangeEventArgs)args);
            
            /// <summary>
            /// Forwards to the protected OnRowDeleting, which runs before the delete happens.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RaiseRowDeleting(object table, object args) => ((CloudTaskDataTable)table).OnRowDeleting((global::System.Data.DataRowChangeEventArgs)args);
            
            /// <summary>
            /// Removes the row from the collection outright, rather than marking it Deleted and
            /// waiting for AcceptChanges.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RemoveRow(object rows, object row) => ((global::System.Data.DataRowCollection)rows).Remove((global::System.Data.DataRow)row);
            
            /// <summary>
            /// Sets which namespaces a wildcard element accepts. The string is taken as given.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetSchemaAnyNamespace(object any, object value) => ((global::System.Xml.Schema.XmlSchemaAny)any).Namespace = (string)value;
            
            /// <summary>
            /// MinOccurs is a decimal, the type XmlSchemaParticle uses for occurrence counts. A
            /// value of 0 makes the particle optional.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMinOccurs(object particle, decimal value) => ((global::System.Xml.Schema.XmlSchemaParticle)particle).MinOccurs = value;
            
            /// <summary>
            /// Passing decimal.MaxValue is how XmlSchemaParticle records an unbounded maximum.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMaxOccurs(object particle, decimal value) => ((global::System.Xml.Schema.XmlSchemaParticle)particle).MaxOccurs = value;
            
            /// <summary>
            /// Lax lets a validator check elements it has declarations for and skip the rest.
            /// Strict and Skip are the other choices.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetProcessContents(object any, global::System.Xml.Schema.XmlSchemaContentProcessing value) => ((global::System.Xml.Schema.XmlSchemaAny)any).ProcessContents = value;
            
            /// <summary>
            /// Returns the live item collection of a sequence, choice or all group.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSchemaItems(object group) => ((global::System.Xml.Schema.XmlSchemaGroupBase)group).Items;
            
            /// <summary>
            /// XmlSchemaObjectCollection.Add returns the index at which the item was stored.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int AddSchemaObject(object items, object item) => ((global::System.Xml.Schema.XmlSchemaObjectCollection)items).Add((global::System.Xml.Schema.XmlSchemaObject)item);
            
            /// <summary>
            /// Sets the local name of a schema attribute.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetAttributeName(object attribute, object value) => ((global::System.Xml.Schema.XmlSchemaAttribute)attribute).Name = (string)value;
            
            /// <summary>
            /// A fixed value means an instance may give the attribute only this exact text.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetAttributeFixedValue(object attribute, object value) => ((global::System.Xml.Schema.XmlSchemaAttribute)attribute).FixedValue = (string)value;
            
            /// <summary>
            /// Returns the live attribute collection of the complex type.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetComplexTypeAttributes(object type) => ((global::System.Xml.Schema.XmlSchemaComplexType)type).Attributes;
            
            /// <summary>
            /// The particle, for example a sequence, defines the child content of the complex type.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetComplexTypeParticle(object type, object value) => ((global::System.Xml.Schema.XmlSchemaComplexType)type).Particle = (global::System.Xml.Schema.XmlSchemaParticle)value;
            
            /// <summary>
            /// Casts to DSSessionCache to reach GetSchemaSerializable, so a plain DataSet argument
            /// throws InvalidCastException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetSchema(object dataSet) => ((DSSessionCache)dataSet).GetSchemaSerializable();
            
            /// <summary>
            /// The target namespace is the key XmlSchemaSet uses in Contains and Schemas.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTargetNamespace(object schema) => ((global::System.Xml.Schema.XmlSchema)schema).TargetNamespace;
            
            /// <summary>
            /// Returns true when any schema in the set has the given target namespace.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ContainsSchema(object schemas, object targetNamespace) => ((global::System.Xml.Schema.XmlSchemaSet)schemas).Contains((string)targetNamespace);
            
            /// <summary>
            /// Writes the schema as XML, starting at the stream's current position.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteSchema(object schema, object stream) => ((global::System.Xml.Schema.XmlSchema)schema).Write((global::System.IO.Stream)stream);
            
            /// <summary>
            /// Returns every schema in the set with that target namespace; there can be more than
            /// one.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSchemasByNamespace(object schemas, object targetNamespace) => ((global::System.Xml.Schema.XmlSchemaSet)schemas).Schemas((string)targetNamespace);
            
            /// <summary>
            /// Works on any IEnumerable, such as the collection returned by GetSchemasByNamespace.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSchemaEnumerator(object items) => ((global::System.Collections.IEnumerable)items).GetEnumerator();
            
            /// <summary>
            /// Valid only after MoveNextItem has returned true.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetCurrentItem(object enumerator) => ((global::System.Collections.IEnumerator)enumerator).Current;
            
            /// <summary>
            /// A length of 0 empties the stream so it can be written again.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetStreamLength(object stream, long value) => ((global::System.IO.Stream)stream).SetLength(value);
            
            /// <summary>
            /// Returns the number of bytes in the stream.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetStreamLength(object stream) => ((global::System.IO.Stream)stream).Length;
            
            /// <summary>
            /// Moves the read and write point of the stream.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetStreamPosition(object stream, long value) => ((global::System.IO.Stream)stream).Position = value;
            
            /// <summary>
            /// Returns the current read and write point of the stream.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetStreamPosition(object stream) => ((global::System.IO.Stream)stream).Position;
            
            /// <summary>
            /// Returns the next byte as 0 to 255, or -1 once the end of the stream is reached.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadStreamByte(object stream) => ((global::System.IO.Stream)stream).ReadByte();
            
            /// <summary>
            /// Returns false when no items remain, after which GetCurrentItem must not be called.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool MoveNextItem(object enumerator) => ((global::System.Collections.IEnumerator)enumerator).MoveNext();
            
            /// <summary>
            /// Closes the stream and releases its buffer; it cannot be used afterwards.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void CloseStream(object stream) => ((global::System.IO.Stream)stream).Close();
            
            /// <summary>
            /// Returns the schema the set now holds for this entry.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object AddSchema(object schemas, object schema) => ((global::System.Xml.Schema.XmlSchemaSet)schemas).Add((global::System.Xml.Schema.XmlSchema)schema);

            /// <summary>
            /// Named by the XmlSchemaProviderAttribute on the class, so XML serialization calls it
            /// to describe this table type. The return value is the table's complex type. The
            /// dataset schema is only added to xs as a side effect.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                // A new dataset instance is needed only for its Namespace and its serializable
                // schema. No rows are read from it.
                DSSessionCache ds = new DSSessionCache();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                // The first wildcard allows zero up to an unbounded number of elements from the
                // namespace given by this resource key.
                any1.Namespace = ((string)(GetResourceString(129138)));
                any1.MinOccurs = new decimal(0);
                // decimal.MaxValue stands for an unbounded maxOccurs in XmlSchemaParticle.
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                // The second wildcard must occur once. Its MaxOccurs is left at the default of 1.
                any2.Namespace = ((string)(GetResourceString(129206)));
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = ((string)(GetResourceString(129292)));
                // The first attribute is pinned to the dataset's own Namespace, so an instance
                // must carry exactly that text.
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = ((string)(GetResourceString(129314)));
                // The second attribute's fixed value is another resource string, looked up by its
                // own key.
                attribute2.FixedValue = ((string)(GetResourceString(134120)));
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                // This is the schema that may be added to xs at the end of the method.
                global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                // Only when xs already holds a schema for the same target namespace does the
                // comparison run. Otherwise control goes straight to xs.Add.
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    // s1 holds the serialized dataset schema. s2 is reused for each candidate, so
                    // only two buffers exist however many candidates there are.
                    global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                    try {
                        global::System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        // Candidates are every schema in xs with that namespace; the first one
                        // that passes the scan ends the method.
                        for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                            // Truncating first makes s2 hold only the current candidate's bytes.
                            // Without it, the bytes of earlier candidates would stay and throw off
                            // the length test.
                            s2.SetLength(0);
                            schema.Write(s2);
                            // Comparing lengths first rejects most candidates without reading any
                            // bytes.
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                // Each pass reads one byte from each stream and stops when s1's
                                // position reaches its end or a read pair differs. For example,
                                // with 3-byte streams whose first bytes differ, the loop stops at
                                // position 1, which is not 3, so the next candidate is tried.
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                // Reaching the end of s1 counts as a match: the type is returned
                                // and the schema is not added to xs a second time.
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        // The finally block also runs on the early return inside the loop and when
                        // Write throws, so both streams are closed on every path out of the try.
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                // Reached when no schema with this namespace was in xs, or when no candidate
                // passed the length check and scan.
                xs.Add(dsSchema);
                // Both exit paths return the same complex type; they differ only in whether xs
                // gained the dataset schema.
                return type;
            }
        }
    }
}
