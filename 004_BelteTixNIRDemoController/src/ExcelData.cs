using ClosedXML.Excel;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;

namespace BelteTix.NIR.DemoController
{
    public class ExcelData
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Constructor
        public ExcelData(string fileName)
        {
            _fileName = fileName;
            if (File.Exists(fileName))
            {
                _workbook = new XLWorkbook(fileName);
                return;
            }

            _workbook = new XLWorkbook();
            _isNewWorkbook = true;
        }

        #endregion Constructor

        #region Properties

        private readonly string _fileName;
        private bool _isNewWorkbook;
        private readonly XLWorkbook _workbook;

        private Dictionary<string, Dictionary<object, List<object>>> _worksheetDictionary;
        private Dictionary<string, Dictionary<object, List<object>>> WorksheetDictionary
        {
            get
            {
                // The first access loads every sheet of the workbook into the cache. ReadFile goes
                // through this property again, but the field is already set by then, so it does
                // not run twice.
                if (_worksheetDictionary == null)
                {
                    _worksheetDictionary = new Dictionary<string, Dictionary<object, List<object>>>();
                    ReadFile();
                }
                return _worksheetDictionary;
            }
        }
        #endregion Properties

        #region Public Method

        /// <summary>
        /// Resolve object from worksheet. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Resolve<T>() where T : class
        {
            // Index 0 means the first saved instance, which sits in column 2 of the sheet.
            return Resolve<T>(0, null);
        }

        /// <summary>
        /// Resolve object from the index column of the tab.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="index"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public T Resolve<T>(int index, object[] args = null) where T : class
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Resolve type {0}", typeof(T));
            }

            // The instance and every writable class-typed property below it, parent links aside,
            // are built before any values are read; Fill skips a child that is still null.
            var instance =  (T)CreateInstance(typeof(T), args);
            // A type with no sheet gets an empty sheet added to the workbook and an empty
            // dictionary, so every property keeps its constructor default.
            var dictionary = GetObjDictionary(typeof(T).Name);
            Fill(instance, dictionary, index);
            return instance;
        }

        /// <summary>
        /// Read the section of the file that contains the worksheet.
        /// </summary>
        /// <param name="objName"></param>
        /// <returns></returns>
        private Dictionary<object, List<object>> GetObjDictionary(string objName)
        {
            //Find worksheet
            if (!WorksheetDictionary.ContainsKey(objName))
            {
                // The sheet is added before it is read, because ReadWorkSheetValues looks the
                // sheet up by name.
                _workbook.Worksheets.Add(objName);
                var newDictionary = ReadWorkSheetValues(objName);
                WorksheetDictionary.Add(objName, newDictionary);
            }
            return WorksheetDictionary[objName];
        }
        #endregion Public Method

        #region Read Method
        /// <summary>
        /// Create an instances of a type and all children
        /// </summary>
        /// <param name="type">Type to create.</param>
        /// <param name="args">Parameters for the objects constructor.</param>
        /// <param name="parents">Types being created above this one.</param>
        /// <returns>An instance of the specified type and all children.</returns>
        private object CreateInstance(Type type, Object[] args, params Type[] parents)
        {
            try
            {
                // Passing null args calls the parameterless constructor. A type without one throws
                // MissingMethodException, which the catch turns into a null result.
                var instance = Activator.CreateInstance(type, args);
                //Create all children.
                foreach (var propertyInfo in instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanWrite).ToArray())
                {
                    //if the property is a class and has a default constructor we need to create another instance to pass to fill instance.
                    // A property of this type or of a type being created above it (a parent link)
                    // keeps its constructor value, else the creation would never end.
                    if (propertyInfo.PropertyType.IsClass && !propertyInfo.PropertyType.IsArray && propertyInfo.PropertyType != typeof(string) && propertyInfo.CanWrite && propertyInfo.PropertyType != type && !parents.Contains(propertyInfo.PropertyType))
                    {
                        // Child objects are created with no arguments, even when args were given
                        // for the root type.
                        var child = CreateInstance(propertyInfo.PropertyType, null, parents.Concat(new[] { type }).ToArray());
                        // A child whose type has no default constructor is set to null, and any
                        // grandchildren under it are never created.
                        propertyInfo.GetSetMethod(true).Invoke(instance, new [] {child });
                    }
                }

                return instance;
            }
            //Eating exception because of invocation exception.
            catch (MissingMethodException e)
            {
                Log.Warn(e,"Unable to create object, there is no default constructor.");
                return null;
            }
            
        }

        /// <summary>
        /// Fill an objecte instance with values from a dictionary
        /// </summary>
        /// <typeparam name="T">Type of the object being filled.</typeparam>
        /// <param name="instance">Instance of the object being filled.</param>
        /// <param name="typeDictionary">Dictionary from the worksheet containing the values for the object.</param>
        /// <param name="index">Index into the list in the dictionary to gather the values from.</param>
        private void Fill<T>(T instance, Dictionary<object, List<object>> typeDictionary, int index)
        {
            foreach (var propertyInfo in instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).ToArray())
            {
                //Check to see if we need to make a recursive call to fill in the children.
                // A child that could not be created (no default constructor) stays null.
                if (propertyInfo.PropertyType.IsClass && propertyInfo.PropertyType != typeof(string) && WorksheetDictionary.ContainsKey(propertyInfo.PropertyType.Name) && propertyInfo.GetValue(instance, null) != null)
                {
                    // The recursion is chosen by the sheet name, which is the simple type name.
                    // Two property types with the same name in different namespaces would share
                    // one sheet.
                    Fill(propertyInfo.GetValue(instance, null), WorksheetDictionary[propertyInfo.PropertyType.Name], index);
                }
                else
                {
                    // Properties with no row on the sheet, and read-only properties, keep whatever
                    // value the constructor gave them.
                    if (propertyInfo.CanWrite && typeDictionary.ContainsKey(propertyInfo.Name))
                    {
                        var value = typeDictionary[propertyInfo.Name];
                        SetPropertyValue(instance, propertyInfo, value, index);
                    }
                }
            }
        }

        /// <summary>
        /// Set the value of the instance property into an object instance.
        /// </summary>
        /// <typeparam name="T">Type of the instance being filled.</typeparam>
        /// <param name="instance">Object instance being assigned too.</param>
        /// <param name="propertyInfo">Property Info of the instance.</param>
        /// <param name="value">Value list used to assign the list. If the index is greater the length of the list the last index is used.</param>
        /// <param name="index">Index for the property value to use.</param>
        private static void SetPropertyValue<T>(T instance, PropertyInfo propertyInfo, List<object> value, int index)
        {
            try
            {

                object parsedResult = null;
                object[] val = value.ToArray();
                // A nullable property takes the value of its underlying type.
                var propertyType = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;

                // A column past the end of the saved row leaves the property unchanged. Because of
                // this early return, the last-value fallbacks further down never take effect.
                if (index >= val.Length)
                {
                    return;
                }

                //Handle the Array case.
                if (propertyInfo.PropertyType.IsArray)
                {
                    Type baseType = propertyInfo.PropertyType.GetElementType() ?? typeof(object);
                    // Arrays are stored as JSON text in a single cell. An empty cell or a non-text
                    // cell leaves the property unchanged.
                    if (val[index] != null)
                    {
                        var jsonValue = val[index] as string;
                        if (jsonValue == null)
                        {
                            return;
                        }
                        object[] obj = DeSerializeObject<object[]>(jsonValue);
                        if (obj == null)
                        {
                            return;
                        }


                        Array arrayValue = Array.CreateInstance(baseType, obj.Length);
                        //If we have a simple type convert the value.
                        Array.Copy(obj.Select(x => Convert.ChangeType(x, baseType)).ToArray(),
                            arrayValue, obj.Length);

                        parsedResult = arrayValue;


                    }

                }
                //Handle enum case, convert string to enum.
                else if (propertyType.IsEnum)
                {
                    var enumString = index < val.Length ? val[index] : val[val.Length - 1];
                    // Enums are stored by name. A name that is not defined throws, and the catch
                    // skips the property.
                    parsedResult = Enum.Parse(propertyType, enumString.ToString());
                }
                else
                {
                    // An empty cell is converted to the property type here, and a value type that
                    // cannot take it throws into the catch, leaving the default in place. A type
                    // that is not IConvertible (a Guid, for example) is saved as its invariant
                    // text, so its type converter reads that text back.
                    var cellValue = index < val.Length ? val[index] : val[val.Length - 1];
                    parsedResult = typeof(IConvertible).IsAssignableFrom(propertyType) || propertyType.IsInstanceOfType(cellValue)
                        ? Convert.ChangeType(cellValue, propertyType)
                        : TypeDescriptor.GetConverter(propertyType).ConvertFromInvariantString(cellValue.ToString());
                }

                propertyInfo.GetSetMethod(true).Invoke(instance, new [] { parsedResult });
            }
            catch (Exception)
            {
                // This is logged only at Debug level, so bad cell data fails silently unless debug
                // logging is turned on.
                Log.Debug("Unable to write data {0} to property {1}.  It may be incorrectly formatted.", value, propertyInfo.Name);
            }
        }
        #endregion Read Method

        #region Save Method

        /// <summary>
        /// Save an instance into the workbook.
        /// </summary>
        /// <typeparam name="T">Type of instance.</typeparam>
        /// <param name="instance">Instance to save.</param>
        /// <param name="index">Index into the list to save the values to.</param>
        public void Save<T>(T instance, int index = 0)
        {
            

            if (Log.IsDebugEnabled)
            {
                Log.Debug("Save type {0}", typeof(T));
            }
            //***** This is only for new objects, existing values will need to read from the spreadsheet.
            UpdateDictionary(instance, index, typeof(T));
            //Overwrite the worksheet values.
            WriteTypeToWorksheet(typeof(T));
            // A workbook that did not exist yet has no path, so the first save must use SaveAs.
            // Every later call uses Save.
            if (_isNewWorkbook)
            {
                _workbook.SaveAs(_fileName);
                _isNewWorkbook = false;
            }
            else
            {
                _workbook.Save();
            }

            
        }

        /// <summary>
        /// Update the dictionary with values from the instance.
        /// </summary>
        /// <typeparam name="T">Type of instance.</typeparam>
        /// <param name="instance">Instance to use for new values. </param>
        /// <param name="index">Index into the list to save the values to.</param>
        /// <param name="type">Declared type of the instance, whose sheet Resolve reads.</param>
        private void UpdateDictionary<T>(T instance, int index, Type type)
        {
            Dictionary<object, List<object>> typeDictionary;

            //If there is no dictionary for this type, create one and add it.
            var typeName = type.Name;
            // When a type is seen for the first time, its dictionary is added to the shared cache,
            // and WriteTypeToWorksheet reads it back from there.
            if (!WorksheetDictionary.TryGetValue(typeName, out typeDictionary))
            {
                typeDictionary = new Dictionary<object, List<object>>();
                WorksheetDictionary.Add(typeName, typeDictionary);
            }

            //We need to go through all of the instance's properties to see if we have a collection of children to write/read or a vanilla property needing to be saved.
            foreach (var propertyInfo in type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanRead && x.CanWrite).ToArray())
            {
                //If the type has children and the children are not an array then recursively call update dictionary with the child type.
                if (propertyInfo.PropertyType.IsClass && !propertyInfo.PropertyType.IsArray && propertyInfo.CanWrite && propertyInfo.PropertyType != typeof(string))
                {
                    var objInstance = propertyInfo.GetGetMethod(true).Invoke(instance, null);
                    // A null child has no values to save, so its sheet keeps what it holds.
                    if (objInstance != null)
                    {
                        UpdateDictionary(objInstance, index, propertyInfo.PropertyType);
                    }
                }
                //Otherwise add the object to the dictionary.
                else
                {
                    UpdateDictionaryWithPropertyValue(instance, propertyInfo, typeDictionary, index);
                }
            }
        }

        /// <summary>
        /// Update a properties value with what is stored in the instance.
        /// </summary>
        /// <typeparam name="T">Type of the instance being saved.</typeparam>
        /// <param name="instance">Instance being saved.</param>
        /// <param name="propertyInfo">Property info.</param>
        /// <param name="typeDictionary">Dictionary containing the worksheet values to be updated from the instance.</param>
        /// <param name="index">Index into the list to save the values to.</param>
        private static void UpdateDictionaryWithPropertyValue<T>(T instance, PropertyInfo propertyInfo, Dictionary<object, List<object>> typeDictionary, int index)
        {
            //Get the value of the current property.
            var value = propertyInfo.GetGetMethod(true).Invoke(instance, null);

            //Create a new dictionary if we don't have one.
            if (!typeDictionary.ContainsKey(propertyInfo.Name))
            {
                // Columns before the index are filled with null. Saving index 2 first, for
                // example, gives the list [null, null, value].
                var objLst = new List<object>(new object[index + 1]);
                //Make sure that the list in the dictionary is long enough.
                objLst[index] = value;
                typeDictionary.Add(propertyInfo.Name, objLst);
            }
            else
            {
                //Make sure that the list in the dictionary is long enough.
                while (index >= typeDictionary[propertyInfo.Name].Count)
                {
                    typeDictionary[propertyInfo.Name].Add(null);
                }

                //update the spreadsheet value with the new value.
                typeDictionary[propertyInfo.Name][index] = value;
            }
        }

        /// <summary>
        /// Write a type to a worksheet.  The worksheet is created if it doesn't exist.
        /// </summary>
        /// <param name="type">Type of object to write.</param>
        /// <param name="parents">Types being written above this one.</param>
        private void WriteTypeToWorksheet(Type type, params Type[] parents)
        {
            // This makes sure the sheet exists and its values are cached. Rows that are already on
            // the sheet are kept and merged with the values that are about to be written.
            GetObjDictionary(type.Name);

            var typeDictionary = WorksheetDictionary[type.Name];
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanRead && x.CanWrite).ToArray();

            //Find the worksheet or make a new one.
            var sheet = _workbook.Worksheets.FirstOrDefault(x => x.Name == type.Name) ?? _workbook.Worksheets.Add(type.Name);
            // The sheet is cleared and written again from the cache, so rows for properties that
            // the type no longer has are dropped.
            sheet.Clear();

            //Types are written 1 property per row with each column being the index into an object array.
            int row = 1;
            foreach (var propertyInfo in properties)
            {
                //If the type has children write those first.
                if (propertyInfo.PropertyType.IsClass && !propertyInfo.PropertyType.IsArray && propertyInfo.PropertyType!= typeof(string))
                {
                    // Child types are written to their own sheets. No row is used up here, so the
                    // parent's rows stay contiguous. A type already being written (a parent link)
                    // is not written again, else the writing would never end.
                    if (propertyInfo.PropertyType != type && !parents.Contains(propertyInfo.PropertyType))
                    {
                        WriteTypeToWorksheet(propertyInfo.PropertyType, parents.Concat(new[] { type }).ToArray());
                    }
                }
                // A property with no values yet (a child that was null when saved) gets no row.
                else if (typeDictionary.ContainsKey(propertyInfo.Name))
                {
                    //Set the properties name of the first column of the row.
                    sheet.Cell(row, 1).Value = propertyInfo.Name;
                    if (propertyInfo.PropertyType.IsArray)
                    {
                        for (int i = 0; i < typeDictionary[propertyInfo.Name].Count; i++)
                        {
                            var val = typeDictionary[propertyInfo.Name][i];
                            // A null array is written as the text "null". On reading, this
                            // deserializes to null and the property is left unchanged.
                            var jsonVal = SerializeObject(val);
                            sheet.Cell(row, 2 + i).Value = jsonVal;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < typeDictionary[propertyInfo.Name].Count; i++)
                        {
                            var val = typeDictionary[propertyInfo.Name][i];
                            sheet.Cell(row, 2 + i).Value = val;
                        }
                    }
                    row++;
                }
            }
        }
        #endregion Save Method

        #region Helper Functions

        /// <summary>
        /// Serialize an object.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize.</typeparam>
        /// <param name="toSerialize">Object to serialize.</param>
        /// <returns>Json string.</returns>
        private static string SerializeObject<T>(T toSerialize)
        {

            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(toSerialize);

        }
        private static T DeSerializeObject<T>(string s)
        {
            return (T)DeSerializeObject(s);
        }

        /// <summary>
        /// Desserialize an object from a string. This will try to desserialize into a collection of objects. 
        /// </summary>
        /// <param name="s">Json string to de-serialize.</param>
        /// <returns>Return a collection of objects.</returns>
        private static object DeSerializeObject(string s)
        {
            object result = null;
            try
            {
                var serializer = new JavaScriptSerializer();
                // DeserializeObject returns object[] for a JSON array. For a JSON object it
                // returns a dictionary, and the cast in the generic overload then throws.
                result = serializer.DeserializeObject(s);
                return result;
            }
            catch (Exception e)
            {
                Log.Warn(e, "Unable to de-serialize data into type.");
            }

            // Invalid JSON is only logged, and null is returned to the caller.
            return result;
        }
        #endregion Helper Functions

        #region File Load
        /// <summary>
        /// Read all of the sheets from the file and store in dictionary.
        /// </summary>
        public void ReadFile()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Read workbook.");
            }
            // Sheets that are already cached are skipped, so the values in memory are not
            // overwritten.
            foreach (var worksheet in _workbook.Worksheets)
            {
                //Only need to load the file if it has not been loaded.
                if (!WorksheetDictionary.ContainsKey(worksheet.Name))
                {
                    var dictionary = ReadWorkSheetValues(worksheet.Name);
                    WorksheetDictionary.Add(worksheet.Name, dictionary);
                }

            }
        }

        /// <summary>
        /// Read the sheet of the file and load it into a dictionary.
        /// </summary>
        /// <param name="worksheetName">Name of the worksheet to load.</param>
        private Dictionary<object, List<object>> ReadWorkSheetValues(string worksheetName)
        {

            try
            {
                var result = new Dictionary<object, List<object>>();
                foreach (var row in _workbook.Worksheet(worksheetName).Rows())
                {
                    if (row.IsEmpty()) continue;
                    var nameCell = row.Cell(1);
                  
                        // Keys are the cell values themselves, so a duplicate property name on a
                        // sheet keeps only its first row.
                        if (!result.ContainsKey(nameCell.Value))
                        {
                            result.Add(nameCell.Value, ReadRowValues(row));
                        }
                    
                }

                return result;
            }
            catch (Exception e)
            {
                throw new InvalidDataException(string.Format("Unable to read the sheet {0}.", worksheetName), e);
            }
        }

        /// <summary>
        /// Read the values for a row in the worksheet, excluding the first cell.
        /// </summary>
        /// <param name="row">Row to read from.</param>
        /// <returns></returns>
        private List<object> ReadRowValues(IXLRow row)
        {
            var list = new List<object>();
            // Reading stops at the last used cell, so empty trailing columns are dropped. An empty
            // cell in the middle is kept, so each value stays at its column's index.
            for (int i = 2; i <= row.LastCellUsed().Address.ColumnNumber; i++)
            {
                list.Add(row.Cell(i).Value);
            }
            return list;
        }
        #endregion File Load
    }
}
