/*
 * WPF document that looks up one order by its key fields, loads the order and its related records
 * into the shared SetData resource, and prints it to a spreadsheet. SetUp must run before either
 * button is clicked, because it supplies the Oracle connection, proxy, parameter dictionary and
 * m_Data that both click handlers rely on. The query button builds a filter row from the padded
 * KRS and LFD text, lets RENRAREXData.BuildData gather the tables, and merges them into SetData.
 * The print button hands that same SetData to RENRAREXReport as its source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data.OracleClient;
using System.Data;
using INTEX.DataBase;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;
using ExcelX.ExcelLib;
using ReflectionStudio.Components.UserControls;
using INTEX.DataBase.Tools;
using System.Collections.Generic;

namespace WPFExcelReport
{
	/// <summary>
	/// Interaction logic for RENRAREX.xaml
	/// </summary>
	public partial class RENRAREX : DocumentBase
	{
		public OracleConnection OracleDB;
		public IntexReptServBLClient proxy;
		private Dictionary<string, object> dicParamater;
		public DataSet dsResult;

		public SETINTEXDB SetData
		{
			// Looked up by key in the XAML resources; TryFindResource returns null rather than
			// throwing when the key is absent.
			get { return (SETINTEXDB)TryFindResource("SetData"); }
		}

		private CollectionViewSource vwABPOS
		{
			get { return (CollectionViewSource)TryFindResource("vwABPOS"); }
		}

		/// <summary>
		/// Row behind the current item of the ABPOS view, or null when the view or its current item
		/// is missing.
		/// </summary>
		private DataRow dwABPOS
		{
			get
			{
				if (vwABPOS.View == null) return null;
				if (vwABPOS.View.CurrentItem == null) return null;
				return ((DataRowView)vwABPOS.View.CurrentItem).Row;
			}
		}

		RENRAREXData m_Data;
		RENRAREXData m_DataX;
		public DataSet dsParamaters;
		RENRAREXReport m_rpt;

		public OracleCommand orlReadCommand = new OracleCommand();

		private string KRS
		{
			// Prefixes the trimmed text with two spaces and hands it to m_Data.Right with width 2,
			// so m_Data must already exist from SetUp.
			get { return m_Data.Right("  " + this.txtABPAUFKRS.Text.Trim(), 2); }
		}

		private string LFD
		{
			// Same pattern with a six-zero prefix and width 6 for the running order number.
			get { return m_Data.Right("000000" + this.txtABPAUFLFD.Text.Trim(), 6); }
		}

		public RENRAREX()
		{
			this.InitializeComponent();
			this.Name = "后整单";
		}

		public override void SetUp(Dictionary<string, object> dicParamater)
		{
			// Written into the shared dictionary before base.SetUp receives it.
			dicParamater["blBuildCellMastrix"] = false;
			base.SetUp(dicParamater);

			this.InitializeComponent();
			this.dicParamater = dicParamater;
			this.OracleDB = (OracleConnection)dicParamater["OracleDB"];
			this.dsParamaters = (DataSet)dicParamater["dsParamaters"];
			this.proxy = (IntexReptServBLClient)dicParamater["proxy"];
			// This instance serves queries only; printing builds its own RENRAREXData from the
			// dictionary.
			m_Data = new RENRAREXData(this.OracleDB, this.proxy, "        ");
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
			}
			catch (Exception ex)
			{
				Tracer.Error(ex.StackTrace, ex);
			}
		}

		private void btnQuery_Click(object sender, System.EventArgs e)
		{
			DataSet dsResult = new DataSet();
			DataRow dwQuery = SetData.ABKOPF.NewRow();
			dwQuery["ABKMANDANT"] = "00";
			dwQuery["ABKAUFKRS"] = this.KRS;
			dwQuery["ABKAUFLFD"] = this.LFD;
			dsResult = m_Data.BuildData(dwQuery);
			// Clearing first makes each query replace the previous order rather than add to it;
			// MissingSchemaAction.Ignore drops tables or columns SetData does not define.
			SetData.Clear();
			SetData.Merge(dsResult, false, MissingSchemaAction.Ignore);

			if (vwABPOS == null) return;
			if (vwABPOS.View == null) return;
			// Selects the first ABPOS row so dwABPOS has a current row after a query.
			vwABPOS.View.MoveCurrentToFirst();
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			m_DataX = new RENRAREXData(dicParamater);
			m_DataX.OracleDB = this.OracleDB;
			m_DataX.proxy = this.proxy;
			// A new ExcelAgent is created only when the one on m_DataX has no application object.
			if (m_DataX.exAgent._app == null)
			{
				m_DataX.exAgent = new ExcelAgent(dicParamater);
			}

			m_rpt = new RENRAREXReport(dicParamater);
			// The report reads whatever SetData holds, so a query should run first; with no ABKOPF
			// row the report's lookup of row 0 throws and is logged.
			m_rpt.dsSource = this.SetData;
			m_rpt.exAgent = m_DataX.exAgent;
			m_rpt.WriteExcelReport("EXCEL");
		}
	}
}
