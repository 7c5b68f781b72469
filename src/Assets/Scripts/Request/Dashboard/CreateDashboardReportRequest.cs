/*
 * Asks the report service to build a dashboard report for a user in a chosen format. The
 * constructor fixes the URL from the report host, user id and format. OnPreExecute runs before the
 * request executes: it serializes a CreateDashboardReportPost to JSON, Base64-encodes the UTF-8
 * bytes and attaches them as the "data" field of a WWWForm. CreateDashboardReportPost describes
 * one table report built from the nested Report classes: column definitions, a data row, a chart
 * sub-report and header lines.
 */
using Dramevio.Common.Requests.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Core;
using System.Text;

namespace Dramevio.Common.Requests.Dashboard
{
	public class CreateDashboardReportRequest : AppDataRequest<CreateDashboardReportResponse>
	{
		/// <summary>
		/// {0} takes the user id and {1} the format text; the host is prefixed before formatting.
		/// </summary>
		private const string _URL_FORMAT = "/reportServices/createReport.jsp?userId={0}&type={1}";
		private readonly ManagerDashboardDataResponse _reportData;

		public CreateDashboardReportRequest (string reportHost, ManagerDashboardDataResponse reportData, ReportFormat format, string userId) : base (string.Empty)
		{
			// reportHost is joined into the format string itself, so a brace in the host would be
			// read as a format item and string.Format would throw; format is sent as its
			// ToString() text.
			RequestUrl = string.Format (reportHost + _URL_FORMAT, userId, format.ToString ());
			_reportData = reportData;
		}

		protected override DataRequestContext OnPreExecute (DataRequestContext context)
		{
			// Base64 carries the JSON as plain form text; for example the two-byte JSON {} becomes
			// e30=.
			WWWForm form = new WWWForm ();
			// Unlike the sync requests, this call passes no respectDefaultValues argument.
			string json = Utils.Json.SerializeToString (new CreateDashboardReportPost (_reportData));
			form.AddField ("data", Convert.ToBase64String (Encoding.UTF8.GetBytes (json)));
			// The form is stored on the context before the context is handed to the base step, so
			// the base receives the populated form.
			context.wwwForm = form;
			return base.OnPreExecute (context);
		}

		/// <summary>
		/// Top-level JSON body: a list holding the reports to render.
		/// </summary>
		private class CreateDashboardReportPost
		{
			public List<Report> reports = new List<Report> ();

			public CreateDashboardReportPost (ManagerDashboardDataResponse reportData)
			{
				// Builds exactly one Report: a title, eleven columns, one data row, one
				// PrePostChart sub-report and two key/value header lines.
				reports.Add (new Report
				{ 
					title  = new Report.Title {
						caption = "table name",
						style = new Report.Style
						{
							fontSize = 15,
							fontBold = true,
							vAlign = "middle",
							hAlign = "center",
						}
					},

					columns = new List<Report.Column> 
					{
						new Report.Column
						{
							// Each column name equals a field name of Report.Data, which pairs a
							// column definition with its row value; the two text columns use the
							// automatic width and the nine numeric ones a fixed 56.
							name = "nick",
							caption = "Nick Name",
							type = "String",
							w = -1,
						},
						new Report.Column
						{
							name = "name",
							caption = "Username",
							type = "String",
							w = -1,
						},

						new Report.Column 
						{ 
							name = "pre",
							caption = "Pre Avg",
							type = "Integer",
							w = 56,
						},
						new Report.Column
						{
							name = "post",
							caption = "Post Avg",
							type = "Integer",
							w = 56,
						},
						new Report.Column
						{
							name = "gain",
							caption = "Gain",
							type = "Float",
							w = 56,
						},

						new Report.Column 
						{
							name = "preH",
							caption = "Pre High",
							type = "Integer",
							w = 56,
						},
						new Report.Column
						{
							name = "postH",
							caption = "Post High",
							type = "Integer",
							w = 56,
						},
						new Report.Column
						{
							name = "gainH",
							caption = "Gain High",
							type = "Float",
							w = 56,
						},
						new Report.Column
						{
							name = "preFirst",
							caption = "Pre First",
							type = "Integer",
							w = 56,
						},
						new Report.Column
						{
							name = "postLast",
							caption = "Post Last",
							type = "Integer",
							w = 56,
						},
						new Report.Column
						{
							name = "gainG",
							caption = "Gain",
							type = "Float",
							w = 56,
						},
					},

					data = new List<Report.Data>
					{
						new Report.Data 
						{
							// Each cell is wrapped in a typed holder whose kind matches its
							// column's declared type: String to StringClass, Integer to IntClass,
							// Float to FloatClass. Only value is filled; formatted is left unset.
							nick = new Report.Data.StringClass{ value = AppSettings.Instance.AuthSettings.Username },
							name = new Report.Data.StringClass{ value = AppSettings.Instance.AuthSettings.Username },
							pre = new Report.Data.IntClass{ value = 35 },
							post = new Report.Data.IntClass{ value = 41 },
							gain = new Report.Data.FloatClass{ value = 41f },

							preH = new Report.Data.IntClass{ value = 35 },
							postH = new Report.Data.IntClass{ value = 35 },
							gainH = new Report.Data.FloatClass{ value = 41f },
							preFirst = new Report.Data.IntClass{ value = 35 },
							postLast = new Report.Data.IntClass{ value = 35 },
							gainG = new Report.Data.FloatClass{ value = 41f },

						}
					},
					subReports = new List<Report.SubReport>
					{
						new Report.SubReport
						{
							// Only the title is set here; type, layout and chartData come from the
							// SubReport field initializers.
							title = new Report.Title
							{
								caption = "graph name",
								style = new Report.Style
								{
									fontSize = 15,
									fontBold = true,
									vAlign = "middle",
									hAlign = "center",
								}
							},

						}
					},
					headerLines = new List<Report.HeaderLine>
					{
						new Report.HeaderLine
						{
							elements = new List<Report.HeaderLine.Element>
							{
								new Report.HeaderLine.Element
								{ 
									key = "Hotel:",
									value = "All",
								}
							}
						},
						new Report.HeaderLine
						{
							elements = new List<Report.HeaderLine.Element>
							{

								new Report.HeaderLine.Element
								{ 
									key = "Hotel:",
									value = "All",
								}

							}
						},
					}
				});



			}

			public class Report 
			{
				public Title title;
				/// <summary>
				/// The constructor never assigns type, so every report built here is sent as
				/// "table".
				/// </summary>
				public string type = "table";
				public List<Column> columns;
				public List<Data> data;
				public List<HeaderLine> headerLines;
				/// <summary>
				/// Initialized so that a Report built without subReports still holds an empty list
				/// rather than null.
				/// </summary>
				public List<SubReport> subReports = new List<SubReport> ();

				public class Title
				{
					public string caption;
					public Style style;
				}

				public class Style
				{
					public bool fontBold;
					/// <summary>
					/// These defaults equal the values the constructor sets explicitly, so an empty
					/// Style carries the same values except fontBold, which defaults to false.
					/// </summary>
					public int fontSize = 15;
					public string vAlign = "middle";
					public string hAlign = "center";
				}

				public class Column
				{
					public string name;
					public string caption;
					public Style style;
					/// <summary>
					/// Column defaults: a text type and the automatic width.
					/// </summary>
					public string type = "String";
					public int w = -1; //-1 -auto
				}

				/// <summary>
				/// One table row; each field is named after a Column.name so values line up with
				/// their column.
				/// </summary>
				public class Data
				{
					public StringClass nick;
					public StringClass name;
					public IntClass pre;
					public IntClass post;
					public FloatClass gain;
					public IntClass preH;
					public IntClass postH;
					public FloatClass gainH;
					public IntClass preFirst;
					public IntClass postLast;
					public FloatClass gainG;

					public class StringClass
					{
						public string value;
					}

					public class IntClass
					{
						public int value;
						public string formatted;
					}

					public class FloatClass
					{
						public float value;
						public string formatted;
					}
				}

				public class SubReport
				{
					public Title title;
					/// <summary>
					/// Every sub-report defaults to this chart type, and each instance gets its own
					/// new Layout and ChartData.
					/// </summary>
					public string type = "PrePostChart";
					public Layout layout = new Layout ();
					public ChartData chartData = new ChartData();

					public class Layout
					{
						public int w = -1; //-1 -auto
						public int h = -1; //-1 -auto
						public string orientation = "horizontal";
					}

					public class ChartData
					{
						/// <summary>
						/// The series entries pre and post and the result gain equal the names of
						/// the table columns.
						/// </summary>
						public string category = "StringClass";
						public string result = "gain";
						public bool showLegend = true;
						public List<string> series = new List<string>{ "pre", "post" };
					}
				}

				public class HeaderLine
				{
					public string type = "KeyValue";
					public List<Element> elements;

					public class Element
					{
						public string key;
						public string value;
						/// <summary>
						/// Every element gets its own new two-entry width list: 150, then 350.
						/// </summary>
						public List<int> w = new List<int> {150, 350}; 
					}
				}

			}
		}
	}
}
