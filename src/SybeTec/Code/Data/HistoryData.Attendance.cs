/*
 * Builds operator attendance figures from rows of status changes in a SQLite history database.
 * GetCustomerAttendanceList gets a list of operators for a time range and looks each one up in the
 * operator cache. It then walks that operator's status rows and sums the seconds spent in statuses
 * 1, 2 and 3. GetAttendanceDetailList walks one operator's rows the same way, but it emits one
 * record per run of a status, with its start, length, IP and location. Both methods hold the
 * shared static read lock while they query, open their own connection, and return null when a
 * query step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System.Threading;
using System.Data.Common;

namespace SybeTec.Code.Data
{
	public partial class HistoryData : BaseData
	{
		/// <summary>
		/// Creates the shared lock once, before any instance method can enter or exit it.
		/// </summary>
		static HistoryData()
		{
			_HistoryRew = new ReaderWriterLockSlim();
		}

		/// <summary>
		/// Doubles each single quote so the value can be placed inside a quoted SQL literal, for
		/// example O'Neil becomes O''Neil. A null value becomes an empty string.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}
		
		/// <summary>
		/// Returns one record per operator who is found in the cache and has at least one status
		/// row. Without a connection string it logs and returns an empty list.
		/// </summary>
		public List<CustomerAttendance> GetCustomerAttendanceList(DateTime begin, DateTime end, string operatorname)
		{
			List<CustomerAttendance> list = new List<CustomerAttendance>();
			if (String.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(60808));
			}
			else
			{
				try
				{
					// Only a read lock is taken here, so several readers can run at once. The
					// finally block at the end of the method releases it.
					_HistoryRew.EnterReadLock();
					using (SQLiteConnection oSQLiteConnection = new SQLiteConnection(_ConnectionString))
					{
						using (SQLiteCommand oSQLiteCommand = new SQLiteCommand())
						{
							oSQLiteConnection.Open();
							oSQLiteCommand.Connection = oSQLiteConnection;
							SQLiteHelper oSqliteHelper = new SQLiteHelper(oSQLiteCommand);

							try
							{
								Dictionary<string, object> _Dictionary = new Dictionary<string, object>();
								list = new List<CustomerAttendance>();
								string strOperatorName = string.Empty;
								string strSQL = string.Empty;
								string strSQLCustomer = GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(66836);
								// The range bounds go in as named parameters, and the same
								// dictionary is reused for every per-operator query below.
								_Dictionary.Add(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(59508), begin);
								_Dictionary.Add(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(59530), end);
								// The name filter is appended only when a name is given and it
								// differs from the fixed comparison value. Otherwise every
								// operator that the query returns is processed.
								if (!string.IsNullOrEmpty(operatorname) && operatorname != GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(67044))
								{
									strSQLCustomer = strSQLCustomer + GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(67052) + EscapeSql(operatorname) + GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(382);
								}
								DataTable _DataTable = oSqliteHelper.Select(strSQLCustomer, _Dictionary);
								int nStatus = -1;
								DateTime dtActTime = DateTime.MinValue;
								int nRowStatus = -1;
								DateTime dtRowActTime = DateTime.MinValue;
								foreach (DataRow _DataRow in _DataTable.Rows)
								{
									CustomerAttendance _CustomerAttendance = new CustomerAttendance();

									_CustomerAttendance.operatorname = CheckData.Check_String(_DataRow["operator"]);

									// An operator that has no cache entry is skipped entirely and
									// gets no record.
									OperatorItem _OperatorItem = OperatorCacheManager.GetCacheModel<OperatorItem>("operatorname='" + EscapeSql(_CustomerAttendance.operatorname) + "'", "");
									if (_OperatorItem == null)
									{
										continue;
									}
									_CustomerAttendance.operatorid = _OperatorItem.operatorid;

									strOperatorName = _CustomerAttendance.operatorname;
									// 统计操作员的话务时间
									strSQL = GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(67382) + EscapeSql(strOperatorName) + GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(382);
									strSQL += GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(67728);
									DataTable _DataTableOperator = oSqliteHelper.Select(strSQL, _Dictionary);
									// An operator with no status rows is dropped rather than
									// reported with zero totals.
									if (_DataTableOperator == null || _DataTableOperator.Rows.Count == 0)
									{
										continue;
									}
									// Each operator starts fresh, with -1 meaning that no run is
									// open yet.
									nStatus = -1;
									dtActTime = DateTime.MinValue;
									// Rows are taken in the order the query returns them. Example:
									// status 1 at 09:00, 1 at 09:10, 3 at 09:30 and 1 at 10:00
									// give 1800 s of online time and 1800 s of busy time, and the
									// run from 10:00 is left open.
									foreach (DataRow _DataRowItem in _DataTableOperator.Rows)
									{
										
										nRowStatus = CheckData.Check_Int( _DataRowItem["status"]);
										dtRowActTime = CheckData.Check_DateTime( _DataRowItem["acttime"]);
										if (nStatus == -1)
										{
											nStatus = nRowStatus;
											dtActTime =  CheckData.Check_DateTime(_DataRowItem["acttime"]);
										}
										else
										{
											// A repeated status merges into the open run, so the
											// run keeps its first start time.
											if (nRowStatus == nStatus)
											{
												continue;
											}
											// A status outside 1 to 3 still closes the run, but it
											// adds no time to any total.
											if (nStatus == 1)
											{
												_CustomerAttendance.onlinetime += (dtRowActTime - dtActTime).TotalSeconds;
											}
											else if (nStatus == 2)
											{
												_CustomerAttendance.leavetime += (dtRowActTime - dtActTime).TotalSeconds;
											}
											else if (nStatus == 3)
											{
												_CustomerAttendance.busytime += (dtRowActTime - dtActTime).TotalSeconds;
											}
											nStatus = nRowStatus;
											dtActTime =  CheckData.Check_DateTime( _DataRowItem["acttime"]);
										}
									}
									if (nStatus != -1 && dtActTime != DateTime.MinValue)
									{
										// The last open run is closed at the earlier of the range
										// end and the current time. In the example, with an end of
										// 11:00 that is already past, 3600 s more of online time
										// is added.
										dtRowActTime = end < DateTime.Now ? end : DateTime.Now;
										// 处理最后一个状态的情况
										if(nStatus == 1)
										{
											_CustomerAttendance.onlinetime += (dtRowActTime - dtActTime).TotalSeconds;
										}
										else if(nStatus == 2)
										{
											_CustomerAttendance.leavetime += (dtRowActTime - dtActTime).TotalSeconds;
										}
										else if(nStatus == 3)
										{
											_CustomerAttendance.busytime += (dtRowActTime - dtActTime).TotalSeconds;
										}
									}
									list.Add(_CustomerAttendance);

								}
							}
							catch (Exception ex)
							{
								// Null tells the caller that a query step failed, which is
								// different from an empty result.
								list = null;
								LogHelper.Log(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(61824) + ex.ToString());
							}
							finally
							{
								oSQLiteConnection.Close();
							}
						}
					}
				}
				catch (Exception ex)
				{
					// This also catches failures before the inner try, such as opening the
					// connection. In that case the method returns the empty list created at the
					// start.
					LogHelper.Log(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(61824) + ex.ToString());
				}
				finally
				{
					_HistoryRew.ExitReadLock();
				}

			}
			return list;
		}


		

		
		/// <summary>
		/// Returns the status runs of one operator as separate records, in the order the rows are
		/// read. Null is returned if a query step fails, and an empty list if there is no
		/// connection string or no rows.
		/// </summary>
		public List<AttendanceDetail> GetAttendanceDetailList(DateTime begin, DateTime end, string operatorname)
		{
			List<AttendanceDetail> list = new List<AttendanceDetail>();
			if (String.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(60808));
			}
			else
			{
				try
				{
					_HistoryRew.EnterReadLock();
					using (SQLiteConnection oSQLiteConnection = new SQLiteConnection(_ConnectionString))
					{
						using (SQLiteCommand oSQLiteCommand = new SQLiteCommand())
						{
							oSQLiteConnection.Open();
							oSQLiteCommand.Connection = oSQLiteConnection;
							SQLiteHelper oSqliteHelper = new SQLiteHelper(oSQLiteCommand);

							try
							{
								Dictionary<string, object> _Dictionary = new Dictionary<string, object>();
								
								_Dictionary.Add(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(5362), begin);
								_Dictionary.Add(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(5376), end);
								string strSQL = string.Empty;
								list = new List<AttendanceDetail>();
								int nCurrentStatus = -1;
								DateTime dtCurrentTime = DateTime.MinValue;
								string strCurrentIP = string.Empty;
								string strCurrentLocation = string.Empty;
								int nRowStatus = -1;
								DateTime dtRowTime = DateTime.MinValue;
								string strRowIP = string.Empty;
								string strRowLocation = string.Empty;
								// Only the operator name is inlined after escaping. The range
								// bounds are bound through the dictionary.
								strSQL = GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(67766) + EscapeSql(operatorname) + GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(382);
								strSQL += GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(67602);
								DataTable _DataTable = oSqliteHelper.Select(strSQL, _Dictionary);
								if (_DataTable != null && _DataTable.Rows.Count > 0)
								{
									// 直接取当前坐席的状态
									nCurrentStatus = -1;
									dtCurrentTime = DateTime.MinValue;
									strRowIP = string.Empty;
									strRowLocation = string.Empty;
									strCurrentIP = string.Empty;
									strCurrentLocation = string.Empty;
									foreach (DataRow _DataRow in _DataTable.Rows)
									{
										nRowStatus =  CheckData.Check_Int(_DataRow["status"]);
										dtRowTime =  CheckData.Check_DateTime(_DataRow["acttime"]);
										strRowIP = CheckData.Check_String(_DataRow["actip"]);
										strRowLocation = CheckData.Check_String(_DataRow["actlocation"]);
										// 和当前坐席状态不用则表示状态变更
										if (nCurrentStatus == -1)
										{
											nCurrentStatus = nRowStatus;
											dtCurrentTime = dtRowTime;
											strCurrentIP = strRowIP;
											strCurrentLocation = strRowLocation;
										}
										else
										{
											// Rows with the same status extend the current run,
											// and their IP and location are ignored.
											if (nRowStatus == nCurrentStatus)
											{
												continue;
											}
											// The record describes the run that has just ended.
											// Its duration runs from the run's first row to the
											// row where the status changed.
											AttendanceDetail _AttendanceDetail = new AttendanceDetail();
											_AttendanceDetail.operatorname = operatorname;
											_AttendanceDetail.acttime = dtCurrentTime;
											_AttendanceDetail.status = nCurrentStatus;
											_AttendanceDetail.times = (dtRowTime - dtCurrentTime).TotalSeconds;
											_AttendanceDetail.ip =  strCurrentIP;
											_AttendanceDetail.iplocation =  strCurrentLocation;
											list.Add(_AttendanceDetail);
											
											nCurrentStatus = nRowStatus;
											dtCurrentTime = dtRowTime;
											strCurrentIP = strRowIP;
											strCurrentLocation = strRowLocation;
										}
									}
									if (nCurrentStatus != -1 && dtCurrentTime != DateTime.MinValue)
									{
										// As in the summary method, the final run is cut off at
										// the earlier of the range end and now, so time that has
										// not yet passed is not counted.
										dtRowTime = end < DateTime.Now ? end : DateTime.Now;
										// 处理最后一个状态的情况
										AttendanceDetail _AttendanceDetail = new AttendanceDetail();
										_AttendanceDetail.operatorname = operatorname;
										_AttendanceDetail.acttime = dtCurrentTime;
										_AttendanceDetail.status = nCurrentStatus;
										_AttendanceDetail.times = (dtRowTime - dtCurrentTime).TotalSeconds;
										_AttendanceDetail.ip =  strCurrentIP;
										_AttendanceDetail.iplocation =  strCurrentLocation;
										list.Add(_AttendanceDetail);
									}
								}
								
							}
							catch (Exception ex)
							{
								// Any records built before the failure are discarded along with
								// the list.
								list = null;
								LogHelper.Log(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(61824) + ex.ToString());
							}
							finally
							{
								oSQLiteConnection.Close();
							}
						}
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log(GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(61824) + ex.ToString());
				}
				finally
				{
					_HistoryRew.ExitReadLock();
				}
			}
			return list;
		}

	}
}
