using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace PelteLin.NET
{
	/// <summary>
	/// SWDataField. 
	/// Single Field of a data-Entity. 
	/// Holds the content of the field either as string or as integer or as double.
	/// Methods for indirect access have prefix "get" and "put" and are capable to convert
	/// their return Value, for example: getAsString() returns double 123.445 converted as String "123.445".
	/// </summary>
	public class SWDataField
	{
		/* #####################################################################
			Attributes of SWDataField:
		###################################################################### */
		/// <summary> 
		/// Index which identifies this field-Object in the list of Objects also called Collection.
		/// </summary>
		private int fIndex = -1;
		private SWDataFields collection;

		/// <summary> Holds original values as read from the result of a query.
		/// That means, that these values are independend of the "actual" values of corresponding fields.
		/// Makes possible, that changes in the original values give responsibility, if some
		/// updates are necessary.</summary>
		String fStringValue = "";
		int fIntValue;
		double fDoubleValue;
		DateTime fDateValue = new DateTime(0);
		bool fIsNull = true;
		bool fWriteLocked = false;

		String fStringValueOrg = "";
		int fIntValueOrg;
		double fDoubleValueOrg;
		DateTime fDateValueOrg = new DateTime(0);
		bool fIsNullOrg = true;

		/***********************************************************************/
		/*   Konstruktor                                                       */
		/***********************************************************************/

		/// <summary>
		/// Initializes the instance.
		/// </summary>
		public SWDataField(SWDataFields coll, int theIndex)
		{
			collection = coll;
			fIndex = theIndex;
			init();
		} // ..constructor


		/// <summary>Initializes the field by index.
		/// <remarks>!! Sets to default values, as specified in dictonary definition.</remarks></summary>
		public virtual void init()
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID:
				{
					// ID – Datentypen
					fStringValue = "";
					fStringValueOrg = "";
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				{
					// Integer
					fIntValue = 0;
					fIntValueOrg = 0;
					break;
				}
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					// Boolean
					fIntValue = 0;
					fIntValueOrg = 0;
					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					// Float
					fDoubleValue = 0;
					fDoubleValueOrg = 0;
					break;
				}
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					// Datum
					fDateValue = new DateTime(0);
					fDateValueOrg = new DateTime(0);
					break;
				}
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					//String
					fStringValue = "";
					fStringValueOrg = "";
					break;
				}
				default:
					{
						throw new PelteLinException("init: " +
							"Datatype of field " + collection.MyDefs[Index].Fieldname + " is not supported yet.");
					}
			} // .. switch
		} // ..init()

		/***********************************************************************/
		/*  Interne Methoden                                                   */
		/***********************************************************************/
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/* ---------- private methods -------------------------------------------- */
		private bool existsFieldInDS(String sName, SqlDataReader ds)
		{
			bool bRc = false;
			try
			{
				DataTable schemaTable = ds.GetSchemaTable();
				for (int i = 0; i < schemaTable.Rows.Count; i++)
				{
					String sFeldname = Convert.ToString(schemaTable.Rows[i]["ColumnName"]);
					if (sFeldname.ToUpper().Equals(sName.ToUpper()))
					{
						bRc = true;
						break;
					}
				}

			}
			catch (Exception e)
			{
				log.Error("Error in SWDataField::existsFieldInDS:" + e.Message, e);
			}
			return bRc;
		} // ..existsFieldInDS

		/***********************************************************************/
		/*   Methoden (ans Schnittstellenframework PelteLin angepasst)           */
		/***********************************************************************/

		/// <summary>
		/// Returns a bool which indicates if the contents of data-Object Object could be retrieved
		/// from the result of a query that was issued before.
		/// </summary>
		public virtual bool readFromRecord(SqlDataReader ds)
		{
			bool functionReturnValue = true;
			try
			{
				if (collection.MyDefs[Index].Fieldtype == (int)SWDSDefLoader.FieldType.DB
					|| collection.MyDefs[Index].Fieldtype == (int)SWDSDefLoader.FieldType.CALCULATED
					|| collection.MyDefs[Index].Fieldtype == (int)SWDSDefLoader.FieldType.SQLFUNCTION
					|| collection.MyDefs[Index].Fieldtype == (int)SWDSDefLoader.FieldType.XMLIMPORT)
				{

					if (!collection.MyDefs[Index].ReadLocked)
					{
						var bFieldFound = true;
						if (collection.MyDefs[Index].Fieldtype == (int)SWDSDefLoader.FieldType.XMLIMPORT)
						{
							bFieldFound = existsFieldInDS(collection.MyDefs[Index].Fieldname, ds);
						}

						if(bFieldFound)	// wird bei z.B. XMLIMPORT gebraucht
						{
							fIsNull = ds.IsDBNull(getIndexOfField(ds, collection.MyDefs[Index].Fieldname));
							fIsNullOrg = fIsNull;

							switch (collection.MyDefs[Index].Datatype)
							{
								case (int)SWDSDefLoader.DataType.DBID:	// gescrambelter String
								case (int)SWDSDefLoader.DataType.stringVar:
								case (int)SWDSDefLoader.DataType.stringAsClob:
								{
									String sReadStr;
									if (!fIsNull)
										sReadStr = Convert.ToString(ds[collection.MyDefs[Index].Fieldname]);
									else
										sReadStr = "";

									if (collection.MyDefs[Index].Coded)	//ID besteht immer nur aus Text
									{
										sReadStr = SWsecurity.unscramble(sReadStr);
									}

									if (sReadStr != null)
									{
										sReadStr = sReadStr.Trim();
									}
									switch (collection.MyDefs[Index].FktType)
									{
										case (int)SWDSDefLoader.FieldFktType.NONE:
										{
											fStringValue = sReadStr;
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.ADD:
										{
											fStringValue += sReadStr;	//Die IDs werden additiv erweitert
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.SUBTRACT:
										{
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.MULTIPLY:
										{
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.DIVIDE:
										{
											break;
										}
									} // ..switch functiontype
							
									fStringValueOrg = fStringValue;

									break;
								}
								// Integer
								case (int)SWDSDefLoader.DataType.integers:
								case (int)SWDSDefLoader.DataType.booleanAsInteger:
								case (int)SWDSDefLoader.DataType.EnumAsInteger:
								case (int)SWDSDefLoader.DataType.bigIntegers:
								{
									int iReadVal;
									if (!fIsNull)
										iReadVal = Convert.ToInt32(ds[collection.MyDefs[Index].Fieldname]);
									else
										iReadVal = 0;

									switch (collection.MyDefs[Index].FktType)
									{
										case (int)SWDSDefLoader.FieldFktType.NONE:
										{
											fIntValue = iReadVal;
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.MULTIPLY:
										{
											fIntValue *= iReadVal;
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.DIVIDE:
										{
											if (iReadVal == 0)
											{
												fIntValue = 0;
												log.Error("Division by Zero! Not raised.");
											}
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.ADD:
										{
											fIntValue += iReadVal;
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.SUBTRACT:
										{
											fIntValue -= iReadVal;
											break;
										}
									} // ..switch functiontype

									fIntValueOrg = fIntValue;
									break;
								}
								case (int)SWDSDefLoader.DataType.booleanAsDouble:
								{
									bool bReadVal;
									if (!fIsNull)
										bReadVal = Convert.ToBoolean(ds[collection.MyDefs[Index].Fieldname]);
									else
										bReadVal = false;

									switch (collection.MyDefs[Index].FktType)
									{
										case (int)SWDSDefLoader.FieldFktType.READNOT:
										{
											// Magie: hole Boolean aus einem Byte:
											bReadVal = fIntValue == 1;

											break;
										}
										case (int)SWDSDefLoader.FieldFktType.ADD:
										{
											bReadVal = ((fIntValue == 1) ? true : bReadVal);
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.MULTIPLY:
										{
											bReadVal = ((fIntValue == 1) ? bReadVal : false);
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.DIVIDE:
										{
											bReadVal = !((fIntValue == 1) == bReadVal);
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.NONE:
										{
											break; // just do nothing
										}
									} // ..switch functiontype

									if (!bReadVal)
										fIntValue = 0;
									else
										fIntValue = 1;

									fIntValueOrg = fIntValue;
									break;
								}
								case (int)SWDSDefLoader.DataType.floats:
								case (int)SWDSDefLoader.DataType.doubles:
								case (int)SWDSDefLoader.DataType.decimals:
								{
									double fReadVal;
									if (!fIsNull)
										fReadVal = Convert.ToDouble(ds[collection.MyDefs[Index].Fieldname]);
									else
										fReadVal = 0;

									switch (collection.MyDefs[Index].FktType)
									{
										case (int)SWDSDefLoader.FieldFktType.NONE:
										{
											fDoubleValue = fReadVal;

											break;
										}
										case (int)SWDSDefLoader.FieldFktType.MULTIPLY:
										{
											fDoubleValue *= fReadVal;
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.DIVIDE:
										{
											if (fReadVal == 0)
											{
												fDoubleValue = 0;
												log.Error("Division by Zero! Not raised.");
											}
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.ADD:
										{
											fDoubleValue += fReadVal;
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.SUBTRACT:
										{
											fDoubleValue -= fReadVal;
											break;
										}
									} // ..switch functiontype

									fDoubleValueOrg = fDoubleValue;
								
									break;
								}
								case (int)SWDSDefLoader.DataType.dateAsInteger:
								case (int)SWDSDefLoader.DataType.dateAsDouble:
								case (int)SWDSDefLoader.DataType.dateAsDate:
								{
									DateTime dtReadVal;
									if (!fIsNull)
										dtReadVal = Convert.ToDateTime(ds[collection.MyDefs[Index].Fieldname]);
									else
										dtReadVal = new DateTime(1899, 12, 30);	//Zeitrechnungsnullpunkt

									switch (collection.MyDefs[Index].FktType)
									{
										case (int)SWDSDefLoader.FieldFktType.NONE:
										{
											fDateValue = dtReadVal;
									
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.ADD:
										{
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.SUBTRACT:
										{
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.MULTIPLY:
										{
											break;
										}
										case (int)SWDSDefLoader.FieldFktType.DIVIDE:
										{
											break;
										}
									} // ..switch functiontype

									fDateValueOrg = fDateValue;

									break;
								}
								default:
								{
									throw new PelteLinException("readFromRecord: " +
										"Datatype of field " +
										collection.MyDefs[Index].Fieldname +
										" is not supported yet.");
								}
							} // ..switch datatype
						}
					} // ..Not readLocked
					else
					{
						log.Warn("Field " + collection.MyDefs[Index].Fieldname + " is read locked.");
					}
				}
			}
			catch (System.Exception ere)
			{
				log.Error("SWDataField.readFromRecord(field " + collection.MyDefs[Index].Fieldname + ") error. Escalating...");
				throw ere;
			}
			return functionReturnValue;
		} // ..readFromRecord

		/// <summary>
		/// Returns the data of an object as an sqlQueryString snippet. So a string of the form:
		/// spalte = 'data'
		/// which can be used in any update query
		/// </summary>
		public virtual String getQueryString(SJDBProperty dbp)
		{
			String sQueryString = "";
			if (fIsNull && collection.MyDefs[Index].AllowedNULL)
			{
				sQueryString = "NULL";
			}
			else
			{
				switch (collection.MyDefs[Index].Datatype)
				{
					case (int)SWDSDefLoader.DataType.DBID:
					case (int)SWDSDefLoader.DataType.stringVar:
					{
						if (fStringValue == null)
						{
							if (collection.MyDefs[Index].AllowedNULL)
								sQueryString = "NULL";
							else
								sQueryString = "";
						}
						else
						{
							if (fStringValue.Equals("") && collection.MyDefs[Index].AllowedNULL)
							{
								sQueryString = "NULL";

							}
							else
							{
								if (collection.MyDefs[Index].Coded)
								{
									sQueryString = SWsecurity.scramble(fStringValue);
								}
								else
								{
									// Jetzt muss ich noch prüfen, ob der String vielleicht abgeschnitten werden muss auf eine max. Länge (laut tableDef)
									int tableFieldSize = collection.MyDefs[Index].Fieldsize;
									if (tableFieldSize > 0)
									{
										if (tableFieldSize < fStringValue.Length)
											sQueryString = fStringValue.Substring(0, tableFieldSize);
										else
										{
											sQueryString = fStringValue;
										}
									}
									else
									{
										sQueryString = fStringValue;
									}
								}

								sQueryString = "N'" + sQueryString.Replace("'", "''") + "'";
							}
						}
						break;
					}
					case (int)SWDSDefLoader.DataType.integers:
					case (int)SWDSDefLoader.DataType.booleanAsInteger:
					case (int)SWDSDefLoader.DataType.EnumAsInteger:
					case (int)SWDSDefLoader.DataType.bigIntegers:
					{
						sQueryString = Convert.ToString(fIntValue);
						break;
					}
					case (int)SWDSDefLoader.DataType.booleanAsDouble:
					{
						sQueryString = dbp.getSQLBoolean(!(fIntValue == 0));
						break;
					}
					case (int)SWDSDefLoader.DataType.floats:
					case (int)SWDSDefLoader.DataType.doubles:
					case (int)SWDSDefLoader.DataType.decimals:
					{
						sQueryString = dbp.getSQLDouble(fDoubleValue);
						break;
					}
					case (int)SWDSDefLoader.DataType.dateAsInteger:
					case (int)SWDSDefLoader.DataType.dateAsDouble:
					case (int)SWDSDefLoader.DataType.dateAsDate:
					{
						if (fDateValue.Equals(null))
						{
							if (collection.MyDefs[Index].AllowedNULL)
								sQueryString = "NULL";
							else
							{
								sQueryString = dbp.getSQLTimestamp(new DateTime(0));
							}
						}
						else
						{
							if (fDateValue.Ticks == 0 && collection.MyDefs[Index].AllowedNULL)
							{
								sQueryString = "NULL";
							}
							else
							{
								sQueryString = dbp.getSQLTimestamp(fDateValue);
							}
						}
						break;
					}
					case (int)SWDSDefLoader.DataType.stringAsClob:
					{
						if (fStringValue == null)
						{
							if (collection.MyDefs[Index].AllowedNULL)
								sQueryString = "NULL";
							else
								sQueryString = "";
						}
						else
						{
							if (fStringValue.Equals("") && collection.MyDefs[Index].AllowedNULL)
							{
								sQueryString = "NULL";
							}
							else
							{
								sQueryString = fStringValue;
								sQueryString = "N'" + sQueryString.Replace("'", "''") + "'";
							}
						}
						break;
					}
					default:
					{
						throw new PelteLinException("getQueryString: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				} // ..switch datatype
			}

			return sQueryString;
		} // ..getQueryString


		/// <summary>
		/// Checks, if for every datatype the value is not a default value.
		/// If so, then set fIsNull to false; otherwise fIsNull stays unchanged.
		/// </summary>
		private void setNotNullIfValueIsNotNull()
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID:
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					if (!(fStringValue == null || fStringValue.Equals("")))
					{
						fIsNull = false;
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				{
					if (fIntValue != 0)
					{
						fIsNull = false;
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					if (fIntValue != 0)
					{
						fIsNull = false;
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					if (fDoubleValue != 0.0d)
					{
						fIsNull = false;
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					if (!fDateValue.Equals(null) && fDateValue.Ticks != 0)
					{
						fIsNull = false;
					}
					break;
				}
				default:
				{
					throw new PelteLinException("getQueryString: " +
						"Datatype of field " +
						collection.MyDefs[Index].Fieldname +
						" is not supported yet.");
				}
			} // ..switch datatype
		} // ..setNotNullIfValueIsNotNull


		/// <summary>
		/// getAsString() always returns the current value as a string.
		/// <remarks>The isNull value is ignored here!</remarks>
		/// </summary>
		private string _getAsString()
		{
			string sRC = "";

			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID:
				{
					sRC = fStringValue;
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				{
					sRC = Convert.ToString(fIntValue);
					break;
				}
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					if (fIntValue != 0)
						sRC = "true";

					else
						sRC = "false";

					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					sRC = Convert.ToString(fDoubleValue);
					break;
				}
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					if (fDateValue.Equals(null) || fDateValue.Ticks == 0)
					{
						sRC = "";
					}
					else
					{
						sRC = fDateValue.ToString("yyyy-MM-dd HH:mm:ss");
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					sRC = fStringValue;
					break;
				}
				default:
					{
						throw new PelteLinException("getAsString: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
			} // ..switch datatype
			return sRC;
		} // ..getAsString


		/// <summary>
		/// puts the value given as a string. If necessary, values are converted to requested datatype.
		/// </summary>
		public virtual void putAsString(String sVal)
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID: 
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					fStringValue = sVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				{
					try
					{
						fIntValue = Int32.Parse(sVal);
					}
					catch
					{
						if (sVal.Trim().ToUpper().Equals("true".ToUpper()) ||
							sVal.Trim().ToUpper().Equals("t".ToUpper()) ||
							sVal.Trim().ToUpper().Equals("j".ToUpper()) ||
							sVal.Trim().ToUpper().Equals("ja".ToUpper()) ||
							sVal.Trim().ToUpper().Equals("wahr".ToUpper()) ||
							sVal.Trim().ToUpper().Equals("on".ToUpper()) ||
							sVal.Trim().ToUpper().Equals("1".ToUpper()))
						{
							fIntValue = 1;
						}
						else
						{
							fIntValue = 0;
						}
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					if (sVal.Trim().ToUpper().Equals("true".ToUpper()) ||
						sVal.Trim().ToUpper().Equals("t".ToUpper()) ||
						sVal.Trim().ToUpper().Equals("j".ToUpper()) ||
						sVal.Trim().ToUpper().Equals("ja".ToUpper()) ||
						sVal.Trim().ToUpper().Equals("wahr".ToUpper()) ||
						sVal.Trim().ToUpper().Equals("on".ToUpper()) ||
						sVal.Trim().ToUpper().Equals("1".ToUpper()))
					{
						fIntValue = 1;
					}
					else
					{
						fIntValue = 0;
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					try
					{
						fDoubleValue = Double.Parse(sVal);
					}
					catch
					{
						fDoubleValue = 0.0d;
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					if (fDateValue.Equals(null))
					{
						fDateValue = new DateTime(0);
					}
					fDateValue = SWUtil.parseISO(sVal);
					break;
				}
				default:
					{
						throw new PelteLinException("putAsString: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
			} // ..switch datatype
			setNotNullIfValueIsNotNull();
		} // ..putAsString

		/// <summary>
		/// puts the value given as a string. If necessary, values are converted to requested datatype. Additionally it is possible to set the NullFlag.
		/// </summary>
		public virtual void putAsString(String sVal, bool isNull)
		{
			putAsString(sVal);
			Null = isNull;
		} // ..putAsString

		/// <summary>
		/// puts the value given as an integer. If necessary, values are converted to requested datatype.
		/// </summary>
		public virtual void putAsInteger(int iVal)
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID:
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					fStringValue = Convert.ToString(iVal);
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				{
					fIntValue = iVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					fIntValue = iVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					fDoubleValue = iVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					fDateValue = new DateTime(iVal);
					break;
				}
				default:
					{
						throw new PelteLinException("putAsInteger: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
			} // ..switch datatype
			setNotNullIfValueIsNotNull();
		} // ..putAsInteger

		/// <summary>
		/// puts the value given as an integer. If necessary, values are converted to requested datatype. Additionally it is possible to set the NullFlag.
		/// </summary>
		public virtual void putAsInteger(int iVal, bool isNull)
		{
			putAsInteger(iVal);
			Null = isNull;
		} // ..putAsInteger

		/// <summary>
		/// puts the value given as a double. If necessary, values are converted to requested datatype.
		/// </summary>
		public virtual void putAsDouble(double fVal)
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID:
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					fStringValue = Convert.ToString(fVal);
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				{
					fIntValue = (int)fVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					fIntValue = (int)fVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					fDoubleValue = fVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					break;
				}
				default:
					{
						throw new PelteLinException("putAsFloat: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
			} // ..switch datatype
			setNotNullIfValueIsNotNull();
		} // ..putAsDouble

		/// <summary>
		/// puts the value given as a double. If necessary, values are converted to requested datatype. Additionally it is possible to set the NullFlag.
		/// </summary>
		public virtual void putAsDouble(double fVal, bool isNull)
		{
			putAsDouble(fVal);
			Null = isNull;
		} // ..putAsDouble

		/// <summary>
		/// puts the value given as a DateTime. If necessary, values are converted to requested datatype.
		/// </summary>
		public virtual void putAsDate(DateTime dtVal)
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
				{
					fDateValue = dtVal;
					break;
				}
				case (int)SWDSDefLoader.DataType.DBID:
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					if (!dtVal.Equals(null))
					{
						fStringValue = dtVal.ToString("r");
					}
					else
					{
						fStringValue = "";
					}
					break;
				}
				default:
					{
						throw new PelteLinException("putAsDate: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
			} // ..switch datatype
			setNotNullIfValueIsNotNull();
		} // ..putAsDate

		/// <summary>
		/// puts the value given as a DateTime. If necessary, values are converted to requested datatype. Additionally it is possible to set the NullFlag.
		/// </summary>
		public virtual void putAsDate(DateTime dtVal, bool isNull)
		{
			putAsDate(dtVal);
			Null = isNull;
		} // ..putAsDate

		/// <summary>
		/// puts the value given as a boolean. If necessary, values are converted to requested datatype.
		/// </summary>
		public virtual void putAsBoolean(bool bVal)
		{
			switch (collection.MyDefs[Index].Datatype)
			{
				case (int)SWDSDefLoader.DataType.DBID:
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
				{
					if (bVal)
					{
						fStringValue = "true";
					}
					else
					{
						fStringValue = "false";
					}
					break;
				}
				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
					if (bVal)
						fIntValue = 1;
					else
						fIntValue = 0;
					break;
				}
				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
				{
					if (bVal)
					{
						fDoubleValue = 1;
					}
					else
					{
						fDoubleValue = 0;
					}
					break;
				}
				default:
					{
						throw new PelteLinException("putAsBoolean: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
			} // ..switch datatype
			setNotNullIfValueIsNotNull();
		} // ..putAsBoolean

		/// <summary>
		/// puts the value given as a boolean. If necessary, values are converted to requested datatype. Additionally it is possible to set the null-flag.
		/// </summary>
		public virtual void putAsBoolean(bool bVal, bool isNull)
		{
			putAsBoolean(bVal);
			Null = isNull;
		} // ..putAsBoolean

		/// <summary>
		/// Resets data from orginal.
		/// </summary>
		public virtual void resetDataToOrg()
		{
			fStringValue = fStringValueOrg;
			fIntValue = fIntValueOrg;
			fDoubleValue = fDoubleValueOrg;
			fDateValue = fDateValueOrg;
			fIsNull = fIsNullOrg;
		} // ..resetDataToOrg

		/// <summary>
		/// Copys current data to original.
		/// </summary>
		public virtual void setOrgData()
		{
			fStringValueOrg = fStringValue;
			fIntValueOrg = fIntValue;
			fDoubleValueOrg = fDoubleValue;
			fDateValueOrg = fDateValue;
			fIsNullOrg = fIsNull;
		} // ..setOrgData

		/// <summary>
		/// returns a feldname from a dataset. Used here to have a common method to determine fields in different datasources
		/// like xml cursor or db cursor
		/// </summary>
		public int getIndexOfField(SqlDataReader ds, String fieldname)
		{
			int rc = 0; // field-Index, der mit der DB kommuniziert. Das ist anders als der die Feld-Indizierung im swDSDef.xml

			for (int j = 0; j < ds.FieldCount; j++)
			{
				if (ds.GetName(j).ToLower().Equals(fieldname.ToLower()))
				{ // alwais write in lower case
					rc = j;
					break;
				}
			} // ..for( int j = 0; j < ds.FieldCount; j++ ) {

			return rc;
		} // ..end getIndexOfField

		/// <summary>
		/// Property used to access the value of Index (from outside).
		/// </summary>
		public virtual int Index
		{
			get
			{
				return this.fIndex;
			}
		} // ..Index

		/// <summary>
		/// Property used to access the value of fStringValue, but always converted to a string.
		/// </summary>
		public virtual string AsString
		{
			get
			{
				string retVal = _getAsString();
				if (fIsNull)
				{	// If field is null, its value is empty string.
					retVal = "";
				}
				return retVal;
			}

			set
			{
				this.putAsString(value);
			}
		} // ..AsString

		/// <summary>
		/// Property used to access the value of fStringValueOrg for logging only, but always converted to a string.
		/// </summary>
		public virtual string OrgValToLog
		{
			get
			{
				String rc = "";
				switch (collection.MyDefs[Index].Datatype)
				{
					case (int)SWDSDefLoader.DataType.integers:
					case (int)SWDSDefLoader.DataType.booleanAsInteger:
					case (int)SWDSDefLoader.DataType.EnumAsInteger:
					case (int)SWDSDefLoader.DataType.bigIntegers:		{	rc = Convert.ToString(fIntValueOrg); break; }
					// Boolean
					case (int)SWDSDefLoader.DataType.booleanAsDouble:	{	if (fIntValueOrg != 0) rc = "true"; else rc = "false"; break; }
					// Float
					case (int)SWDSDefLoader.DataType.floats:
					case (int)SWDSDefLoader.DataType.doubles:
					case (int)SWDSDefLoader.DataType.decimals:			{   rc = fDoubleValueOrg.ToString();break; }
					// Datum
					case (int)SWDSDefLoader.DataType.dateAsInteger:
					case (int)SWDSDefLoader.DataType.dateAsDouble:
					case (int)SWDSDefLoader.DataType.dateAsDate:
					{
						if (fDateValueOrg.Equals(null) || (fDateValueOrg).Ticks == 0)	{	rc = ""; } else { rc = fDateValueOrg.ToString("r");	}
						break;
					}
					// String
					case (int)SWDSDefLoader.DataType.DBID:
					case (int)SWDSDefLoader.DataType.stringVar:			{   rc = fStringValueOrg;break; }
					case (int)SWDSDefLoader.DataType.stringAsClob:		{   rc = fStringValueOrg;break; }

					default:
					{
						throw new PelteLinException("getOrgAsString: Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				}

				if (rc == null)  {	rc = "!<NULL>!"; }

				if (fIsNullOrg)  {  rc = "<NULL>"; }
				return rc;
			}
		} // ..OrgValToLog


		/// <summary>
		/// Property used to access the value of (current) fStringValue for logging only.
		/// </summary>
		public virtual string ValToLog
		{
			get
			{
				string rc = this._getAsString();
				if (rc == null)
					rc = "!<NULL>!";

				if (fIsNull)
					rc = "<NULL>";

				return rc;
			}
		} // ..ValToLog


		/// <summary>
		/// Property used to access the value of fStringValue, but always converted to an integer.
		/// <remarks> Doing this, the value is often devalueated !!</remarks>
		/// </summary>
		public virtual int AsInteger
		{
			get
			{
				int retVal = 0;
				switch (collection.MyDefs[Index].Datatype)
				{
					case (int)SWDSDefLoader.DataType.integers:
					case (int)SWDSDefLoader.DataType.booleanAsInteger:
					case (int)SWDSDefLoader.DataType.EnumAsInteger:
					case (int)SWDSDefLoader.DataType.bigIntegers:		{	retVal = fIntValue;	break; }
					// Boolean
					case (int)SWDSDefLoader.DataType.booleanAsDouble:	{	retVal = fIntValue; break; }
					// Float
					case (int)SWDSDefLoader.DataType.floats:
					case (int)SWDSDefLoader.DataType.doubles:
					case (int)SWDSDefLoader.DataType.decimals:			{	retVal = (int)fDoubleValue;	break; }
					// ID
					case (int)SWDSDefLoader.DataType.DBID:
					{
						try
						{
							retVal = Int32.Parse(fStringValue);
						}
						catch
						{
							retVal = 0;
						}
						break;
					}
					case (int)SWDSDefLoader.DataType.dateAsInteger:
					case (int)SWDSDefLoader.DataType.dateAsDouble:
					case (int)SWDSDefLoader.DataType.dateAsDate:
					{
						if (!fDateValue.Equals(null))
						{
							// the ticks, as putAsInteger takes them; a real date lies beyond an int and throws
							// an OverflowException instead of giving a wrapped number
							retVal = checked((int)fDateValue.Ticks);
						}
						else
						{
							retVal = 0;
						}
						break;
					}
					// String
					case (int)SWDSDefLoader.DataType.stringVar:
					case (int)SWDSDefLoader.DataType.stringAsClob:
					{
						try
						{
							retVal = Int32.Parse(fStringValue);
						}
						catch
						{
							retVal = 0;
						}
						break;

					}

					default:
					{
						throw new PelteLinException("getAsInteger: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				}
				if (fIsNull)
				{
					retVal = 0;
				}
				return retVal;
			}
			set
			{
				this.putAsInteger(value);
			}
		} // ..AsInteger


		/// <summary>
		/// Property used to access the value of fStringValue, but always converted to a double.
		/// </summary>
		public virtual double AsDouble
		{
			get
			{
				double retVal = 0.0d;
				switch (collection.MyDefs[Index].Datatype)
				{
					case (int)SWDSDefLoader.DataType.integers:
					case (int)SWDSDefLoader.DataType.booleanAsInteger:
					case (int)SWDSDefLoader.DataType.EnumAsInteger:
					case (int)SWDSDefLoader.DataType.bigIntegers:		{	retVal = (double)fIntValue; break; }
					// Boolean
					case (int)SWDSDefLoader.DataType.booleanAsDouble:	{	retVal = (double)fIntValue; break; }
					// Float
					case (int)SWDSDefLoader.DataType.floats:
					case (int)SWDSDefLoader.DataType.doubles:
					case (int)SWDSDefLoader.DataType.decimals:			{	retVal = (double)fDoubleValue;break; }
					// ID
					case (int)SWDSDefLoader.DataType.DBID:
					{
						try
						{
							retVal = Convert.ToDouble(fStringValue);
						}
						catch
						{
							retVal = 0.0d;
						}
						break;
					}
					case (int)SWDSDefLoader.DataType.dateAsInteger:
					case (int)SWDSDefLoader.DataType.dateAsDouble:
					case (int)SWDSDefLoader.DataType.dateAsDate:
					{
						if (!fDateValue.Equals(null))
						{
							retVal = (double)fDateValue.Ticks;
						}
						else
						{
							retVal = 0.0d;
						}
						break;
					}
					// String
					case (int)SWDSDefLoader.DataType.stringVar:
					case (int)SWDSDefLoader.DataType.stringAsClob:
					{
						try
						{
							retVal = Convert.ToDouble(fStringValue);
						}
						catch
						{
							retVal = 0.0d;
						}
						break;
					}

					default:
					{
						throw new PelteLinException("getAsFloat: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				}
				if (fIsNull)
				{
					retVal = 0.0d;
				}
				return retVal;
			}
			set
			{
				this.putAsDouble(value);
			}
		} // ..AsDouble


		/// <summary>
		/// Property used to access the value of fStringValue, but always converted to a DateTime.
		/// </summary>
		public virtual DateTime AsDate
		{
			get
			{
				DateTime retVal = new DateTime(0);
				switch (collection.MyDefs[Index].Datatype)
				{
					case (int)SWDSDefLoader.DataType.DBID:
					case (int)SWDSDefLoader.DataType.stringVar:
					case (int)SWDSDefLoader.DataType.stringAsClob:
					{
						try
						{
							var maxTries = 2;
							for (int j = 0; j < maxTries; j++)
							{
								try
								{
									IFormatProvider culture = new CultureInfo("de-DE", true);
									retVal = DateTime.Parse(fStringValue, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
									break;
								} catch {
									if (j > 0)
									{
										retVal = new DateTime(0);
										break;
									}
								}
							}
						}
						catch
						{
							retVal = new DateTime(0);
						}

						break;
					}
					// Datum
					case (int)SWDSDefLoader.DataType.dateAsInteger:
					case (int)SWDSDefLoader.DataType.dateAsDouble:
					case (int)SWDSDefLoader.DataType.dateAsDate:
					{
						retVal = fDateValue;
						break;
					}

					default:
					{
						throw new PelteLinException("getAsDate: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				}
				if (fIsNull)
				{
					retVal = new DateTime(0);	//Zeitrechnungsnullpunkt
				}
				return retVal;
			}
			set
			{
				this.putAsDate(value);
			}
		} // ..AsDate


		/// <summary>
		/// Property used to access the value of fStringValue, but always converted to a boolean.
		/// </summary>
		public virtual bool AsBoolean
		{
			get
			{
				bool retVal = false;
				switch (collection.MyDefs[Index].Datatype)
				{
					case (int)SWDSDefLoader.DataType.integers:
					case (int)SWDSDefLoader.DataType.booleanAsInteger:
					case (int)SWDSDefLoader.DataType.EnumAsInteger:
					case (int)SWDSDefLoader.DataType.bigIntegers:		{	if (fIntValue != 0) retVal = true; else retVal = false;	break; }
					// Boolean
					case (int)SWDSDefLoader.DataType.booleanAsDouble:	{	if (fIntValue != 0) retVal = true; else retVal = false; break; }
					// Float
					case (int)SWDSDefLoader.DataType.floats:
					case (int)SWDSDefLoader.DataType.doubles:
					case (int)SWDSDefLoader.DataType.decimals:
					{
						if (fDoubleValue != 0.0d)
							retVal = true;
						else
							retVal = false;
						break;
					}
					// ID
					case (int)SWDSDefLoader.DataType.DBID:
					case (int)SWDSDefLoader.DataType.stringVar:
					{
						if ((fStringValue.Trim().ToUpper().Equals("true".ToUpper())) ||
							(fStringValue.Trim().ToUpper().Equals("t".ToUpper())) ||		//DBASE
							(fStringValue.Trim().ToUpper().Equals("j".ToUpper())) ||		//DBASE
							(fStringValue.Trim().ToUpper().Equals("ja".ToUpper())) ||
							(fStringValue.Trim().ToUpper().Equals("wahr".ToUpper())) ||
							(fStringValue.Trim().ToUpper().Equals("1".ToUpper())))
						{
							retVal = true;
						}
						else
							retVal = false;
						break;
					}

					// String
					case (int)SWDSDefLoader.DataType.stringAsClob:
					{
						if ((fStringValue.Trim().ToUpper().Equals("true".ToUpper())) ||
							(fStringValue.Trim().ToUpper().Equals("t".ToUpper())) ||		//DBASE
							(fStringValue.Trim().ToUpper().Equals("j".ToUpper())) ||		//DBASE
							(fStringValue.Trim().ToUpper().Equals("ja".ToUpper())) ||
							(fStringValue.Trim().ToUpper().Equals("wahr".ToUpper())) ||
							(fStringValue.Trim().ToUpper().Equals("1".ToUpper())))
						{
							retVal = true;
						}
						else
							retVal = false;
						break;
					}

					default:
					{
						throw new PelteLinException("getAsBoolean: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				}
				if (fIsNull)
				{
					retVal = false;
				}
				return retVal;
			}
			set
			{
				this.putAsBoolean(value);
			}
		} // ..AsBoolean


		/// <summary>
		/// Property used to access the value of Fieldname in Def.
		/// </summary>
		public virtual String FieldnameFromDef
		{
			get
			{
				return collection.MyDefs[Index].Fieldname;
			}
		} // ..FieldnameFromDef


		/// <summary>
		/// Property used to access the value of FieldType in Def.
		/// </summary>
		public virtual int FieldtypeFromDef
		{
			get
			{
				return collection.MyDefs[Index].Fieldtype;
			}
		} // ..FieldtypeFromDef


		/// <summary>
		/// Property used to access the value of Datatype in Def.
		/// </summary>
		public virtual int DatatypeFromDef
		{
			get
			{
				return collection.MyDefs[Index].Datatype;
			}
		} // ..DatatypeFromDef


		/// <summary>
		/// Property used to access the value of fOrder in Def.
		/// </summary>
		public virtual int OrderFromDef
		{
			get
			{
				return collection.MyDefs[Index].Order;
			}
		} // ..OrderFromDef


		/// <summary>
		/// Property used to access the value of fReadLocked in Def.
		/// </summary>
		public virtual bool ReadLockedFromDef
		{
			get
			{
				return collection.MyDefs[Index].ReadLocked;
			}
		} // ..ReadLockedFromDef


		/// <summary>
		/// Property used to access the value of fWriteLocked in Def.
		/// </summary>
		public virtual bool WriteLockedFromDef
		{
			get
			{
				return collection.MyDefs[Index].WriteLocked;
			}
		} // ..getWriteLockedFromDef


		/// <summary>
		/// Property used to access the value of fAllowedNULL in Def.
		/// </summary>
		public virtual bool AllowedNULLFromDef
		{
			get
			{
				return collection.MyDefs[Index].AllowedNULL;
			}
		} // ..AllowedNULLFromDef


		/// <summary>
		/// Property used to access the value of fCoded in Def.
		/// </summary>
		public virtual bool CodedFromDef
		{
			get
			{
				return collection.MyDefs[Index].Coded;
			}
		} // ..CodedFromDef


		/// <summary>
		/// Property used to access the value of fFktType in Def.
		/// </summary>
		public virtual int FktTypeFromDef
		{
			get
			{
				return collection.MyDefs[Index].FktType;
			}
		} // ..FktTypeFromDef

		/// <summary>
		/// Property used to access the value of fIsNull.
		/// </summary>
		public virtual bool Null
		{
			get
			{
				return fIsNull;
			}
			set
			{
				this.fIsNull = value;
			}
		} // ..Null


		/// <summary> returns acording to the datatype, wether the current value
		/// of a data-object differs from the value read from database.</summary>
		public virtual bool Changed
		{
			get
			{
				bool retVal = false;

				switch (collection.MyDefs[Index].Datatype)
				{
				// ID
				case (int)SWDSDefLoader.DataType.DBID:
				case (int)SWDSDefLoader.DataType.stringVar:
				case (int)SWDSDefLoader.DataType.stringAsClob:
					{
						if (fStringValue == null || fStringValueOrg == null)
						{
							retVal = fStringValue != null || fStringValueOrg != null;
						}
						else
						{
							retVal = !fStringValue.Equals(fStringValueOrg);
						}
						break;
					}

				case (int)SWDSDefLoader.DataType.integers:
				case (int)SWDSDefLoader.DataType.booleanAsInteger:
				case (int)SWDSDefLoader.DataType.EnumAsInteger:
				case (int)SWDSDefLoader.DataType.bigIntegers:
				case (int)SWDSDefLoader.DataType.booleanAsDouble:
				{
						retVal = !(fIntValue == fIntValueOrg);
						break;
					}

				case (int)SWDSDefLoader.DataType.floats:
				case (int)SWDSDefLoader.DataType.doubles:
				case (int)SWDSDefLoader.DataType.decimals:
					{
						retVal = !(fDoubleValue == fDoubleValueOrg);
						break;
					}

				case (int)SWDSDefLoader.DataType.dateAsInteger:
				case (int)SWDSDefLoader.DataType.dateAsDouble:
				case (int)SWDSDefLoader.DataType.dateAsDate:
					{
						if (fDateValue.Equals(null) || fDateValueOrg.Equals(null))
						{
							retVal = !(fDateValue.Equals(null)) || !(fDateValueOrg.Equals(null));
						}
						else
						{
							retVal = !(fDateValue.Ticks == fDateValueOrg.Ticks);
						}
						break;
					}
				default:
				{

						throw new PelteLinException("isChanged: " +
							"Datatype of field " +
							collection.MyDefs[Index].Fieldname +
							" is not supported yet.");
					}
				} // ..switch datatype

				if (fIsNull && fIsNullOrg)
				{
					retVal = false;
				}
				else
					if (fIsNull != fIsNullOrg)
				{
					retVal = true;
				}

				return retVal;
			}
		} // ..Changed

		/// <summary>
		/// Returns the value of fStringValueOrg.
		/// </summary>
		public virtual String getOrgString()
		{
			return this.fStringValueOrg;
		} // ..getOrgString
	} // ..class SWDataField
}
