/*
 * A Windows Forms demo that drives an Internet Explorer instance through an HTTP analyzer add-on
 * and reports the traffic it captured. Clicking Run Demo does the whole sequence on the UI thread:
 * it creates the browser, attaches the add-on and its event handlers, starts capture, navigates
 * and waits, stops, and then passes the finished log to LogInfo. LogInfo writes the URL list and
 * then hands off to the total-summary and per-webpage reports, which share LogSummaryInfo. While
 * navigation runs, live entry events are timestamped into the event box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using HTTPAnalyzer;

namespace demo
{
	public partial class MainForm : System.Windows.Forms.Form
	{
        private static readonly long kilobyte = 1024;
        private static readonly long megabyte = 1024 * 1024;
        private static readonly long gigabyte = 1024 * 1024 * 1024;
        /// <summary>
        /// The L suffixes keep this product in long arithmetic, because 1024 to the fourth power
        /// does not fit in an int, while the gigabyte product still does.
        /// </summary>
        private static readonly long terabyte = 1024L * 1024L * 1024L * 1024L;

		private System.Windows.Forms.Button runDemoButton;
		private System.Windows.Forms.TextBox urlTextBox;
		private System.Windows.Forms.TextBox eventTextBox;
		private System.Windows.Forms.Label eventLabel;
		private System.Windows.Forms.TabControl mainTabControl;
		private System.Windows.Forms.TabPage urlTabPage;
		private System.Windows.Forms.TabPage webpageTabPage;
		private System.Windows.Forms.TabPage totalSummaryTabPage;
		private System.Windows.Forms.TextBox infoTextBox;
		private System.Windows.Forms.CheckBox ieVisibleCheckBox;
		private System.Windows.Forms.CheckBox addonVisibleCheckBox;
		private System.Windows.Forms.TextBox webpageTextBox;
		private System.Windows.Forms.TextBox totalSummaryTextBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose, and the base class is
			// called in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.runDemoButton = new System.Windows.Forms.Button();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.eventTextBox = new System.Windows.Forms.TextBox();
            this.eventLabel = new System.Windows.Forms.Label();
            this.mainTabControl = new System.Windows.Forms.TabControl();
            this.urlTabPage = new System.Windows.Forms.TabPage();
            this.infoTextBox = new System.Windows.Forms.TextBox();
            this.webpageTabPage = new System.Windows.Forms.TabPage();
            this.webpageTextBox = new System.Windows.Forms.TextBox();
            this.totalSummaryTabPage = new System.Windows.Forms.TabPage();
            this.totalSummaryTextBox = new System.Windows.Forms.TextBox();
            this.ieVisibleCheckBox = new System.Windows.Forms.CheckBox();
            this.addonVisibleCheckBox = new System.Windows.Forms.CheckBox();
            this.mainTabControl.SuspendLayout();
            this.urlTabPage.SuspendLayout();
            this.webpageTabPage.SuspendLayout();
            this.totalSummaryTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // runDemoButton
            // 
            this.runDemoButton.Location = new System.Drawing.Point(8, 8);
            this.runDemoButton.Name = "runDemoButton";
            this.runDemoButton.Size = new System.Drawing.Size(75, 23);
            this.runDemoButton.TabIndex = 0;
            this.runDemoButton.Text = "Run Demo";
            this.runDemoButton.Click += new System.EventHandler(this.runDemoButton_Click);
            // 
            // urlTextBox
            // 
            this.urlTextBox.Location = new System.Drawing.Point(96, 8);
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.Size = new System.Drawing.Size(183, 21);
            this.urlTextBox.TabIndex = 1;
            this.urlTextBox.Text = "http://www.google.com";
            // 
            // eventTextBox
            // 
            this.eventTextBox.Location = new System.Drawing.Point(8, 312);
            this.eventTextBox.Multiline = true;
            this.eventTextBox.Name = "eventTextBox";
            this.eventTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.eventTextBox.Size = new System.Drawing.Size(524, 144);
            this.eventTextBox.TabIndex = 4;
            this.eventTextBox.WordWrap = false;
            // 
            // eventLabel
            // 
            this.eventLabel.AutoSize = true;
            this.eventLabel.Location = new System.Drawing.Point(6, 297);
            this.eventLabel.Name = "eventLabel";
            this.eventLabel.Size = new System.Drawing.Size(71, 12);
            this.eventLabel.TabIndex = 5;
            this.eventLabel.Text = "Log Events:";
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.urlTabPage);
            this.mainTabControl.Controls.Add(this.webpageTabPage);
            this.mainTabControl.Controls.Add(this.totalSummaryTabPage);
            this.mainTabControl.Location = new System.Drawing.Point(8, 37);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.Size = new System.Drawing.Size(524, 257);
            this.mainTabControl.TabIndex = 6;
            // 
            // urlTabPage
            // 
            this.urlTabPage.Controls.Add(this.infoTextBox);
            this.urlTabPage.Location = new System.Drawing.Point(4, 21);
            this.urlTabPage.Name = "urlTabPage";
            this.urlTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.urlTabPage.Size = new System.Drawing.Size(516, 232);
            this.urlTabPage.TabIndex = 0;
            this.urlTabPage.Text = "URL Request";
            this.urlTabPage.UseVisualStyleBackColor = true;
            // 
            // infoTextBox
            // 
            this.infoTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoTextBox.Location = new System.Drawing.Point(3, 3);
            this.infoTextBox.Multiline = true;
            this.infoTextBox.Name = "infoTextBox";
            this.infoTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.infoTextBox.Size = new System.Drawing.Size(510, 226);
            this.infoTextBox.TabIndex = 5;
            this.infoTextBox.WordWrap = false;
            // 
            // webpageTabPage
            // 
            this.webpageTabPage.Controls.Add(this.webpageTextBox);
            this.webpageTabPage.Location = new System.Drawing.Point(4, 21);
            this.webpageTabPage.Name = "webpageTabPage";
            this.webpageTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.webpageTabPage.Size = new System.Drawing.Size(516, 232);
            this.webpageTabPage.TabIndex = 1;
            this.webpageTabPage.Text = "Webpage";
            this.webpageTabPage.UseVisualStyleBackColor = true;
            // 
            // webpageTextBox
            // 
            this.webpageTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webpageTextBox.Location = new System.Drawing.Point(3, 3);
            this.webpageTextBox.Multiline = true;
            this.webpageTextBox.Name = "webpageTextBox";
            this.webpageTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.webpageTextBox.Size = new System.Drawing.Size(510, 226);
            this.webpageTextBox.TabIndex = 6;
            this.webpageTextBox.WordWrap = false;
            // 
            // totalSummaryTabPage
            // 
            this.totalSummaryTabPage.Controls.Add(this.totalSummaryTextBox);
            this.totalSummaryTabPage.Location = new System.Drawing.Point(4, 21);
            this.totalSummaryTabPage.Name = "totalSummaryTabPage";
            this.totalSummaryTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.totalSummaryTabPage.Size = new System.Drawing.Size(516, 232);
            this.totalSummaryTabPage.TabIndex = 2;
            this.totalSummaryTabPage.Text = "Total Summary";
            this.totalSummaryTabPage.UseVisualStyleBackColor = true;
            // 
            // totalSummaryTextBox
            // 
            this.totalSummaryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.totalSummaryTextBox.Location = new System.Drawing.Point(3, 3);
            this.totalSummaryTextBox.Multiline = true;
            this.totalSummaryTextBox.Name = "totalSummaryTextBox";
            this.totalSummaryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.totalSummaryTextBox.Size = new System.Drawing.Size(510, 226);
            this.totalSummaryTextBox.TabIndex = 6;
            this.totalSummaryTextBox.WordWrap = false;
            // 
            // ieVisibleCheckBox
            // 
            this.ieVisibleCheckBox.AutoSize = true;
            this.ieVisibleCheckBox.Checked = true;
            this.ieVisibleCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ieVisibleCheckBox.Location = new System.Drawing.Point(286, 11);
            this.ieVisibleCheckBox.Name = "ieVisibleCheckBox";
            this.ieVisibleCheckBox.Size = new System.Drawing.Size(84, 16);
            this.ieVisibleCheckBox.TabIndex = 7;
            this.ieVisibleCheckBox.Text = "IE Visible";
            this.ieVisibleCheckBox.UseVisualStyleBackColor = true;
            // 
            // addonVisibleCheckBox
            // 
            this.addonVisibleCheckBox.AutoSize = true;
            this.addonVisibleCheckBox.Location = new System.Drawing.Point(382, 11);
            this.addonVisibleCheckBox.Name = "addonVisibleCheckBox";
            this.addonVisibleCheckBox.Size = new System.Drawing.Size(138, 16);
            this.addonVisibleCheckBox.TabIndex = 8;
            this.addonVisibleCheckBox.Text = "HTTP Add-on Visible";
            this.addonVisibleCheckBox.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(535, 459);
            this.Controls.Add(this.addonVisibleCheckBox);
            this.Controls.Add(this.ieVisibleCheckBox);
            this.Controls.Add(this.mainTabControl);
            this.Controls.Add(this.eventLabel);
            this.Controls.Add(this.eventTextBox);
            this.Controls.Add(this.urlTextBox);
            this.Controls.Add(this.runDemoButton);
            this.Name = "MainForm";
            this.Text = "C# Demo - HTTPAnalyzer IE Add-on Edition ";
            this.TopMost = true;
            this.mainTabControl.ResumeLayout(false);
            this.urlTabPage.ResumeLayout(false);
            this.urlTabPage.PerformLayout();
            this.webpageTabPage.ResumeLayout(false);
            this.webpageTabPage.PerformLayout();
            this.totalSummaryTabPage.ResumeLayout(false);
            this.totalSummaryTabPage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The STAThread attribute on Main gives the UI thread a single-threaded apartment, and
			// the COM browser and add-on objects are created on that thread.
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Everything here runs synchronously, so the form handles no input until the report is
		/// written, apart from the DoEvents calls in the logging helpers.
		/// </summary>
		private void runDemoButton_Click(object sender, System.EventArgs e)
		{
			SHDocVw.InternetExplorer ie = new SHDocVw.InternetExplorer();
			ie.Visible = ieVisibleCheckBox.Checked;

			IEHTTPAnalyzerV4.HTTPAnalyzerAddOn addon = new IEHTTPAnalyzerV4.HTTPAnalyzerAddOn();
			// The handlers are attached before Start and navigation, so entries raised during the
			// page load reach the event box.
			addon.OnNewEntry += new IEHTTPAnalyzerV4.ILogEvents_OnNewEntryEventHandler(LogOnNewEntry);
			addon.OnUpdateEntry += new IEHTTPAnalyzerV4.ILogEvents_OnUpdateEntryEventHandler(LogOnUpdateEntry);
			addon.AttachIE(ie);
			addon.ShowAddonBar(addonVisibleCheckBox.Checked);

			addon.Start();
			AddLogLine("Navigate to " + urlTextBox.Text);
			// A false result is only logged, and the code goes on to stop capture and report
			// whatever the log holds.
			if (!addon.NavigateAndWait(urlTextBox.Text, -1))
			{
				AddLogLine("NavigateAndWait returned false");
			}
			addon.Stop();

			// The log is read only after Stop, and the browser is closed only after the report is
			// written.
			LogInfo(addon.Log);
			ie.Quit();
		}

		
        /// <summary>
        /// The same line is appended to all three report boxes, so each tab begins with the
        /// navigation message. DoEvents lets the form repaint while the click handler holds the UI
        /// thread.
        /// </summary>
        private void AddLogLine(string line)
        {
            infoTextBox.AppendText("\r\n" + line);
            webpageTextBox.AppendText("\r\n" + line);
            totalSummaryTextBox.AppendText("\r\n" + line);
            Application.DoEvents();
        }
        
        /// <summary>
        /// discardIt is never assigned, so it keeps the value the add-on passed in. The timestamp
        /// looks like 14:03:07:512, with milliseconds after the last colon.
        /// </summary>
        private void LogOnNewEntry(HTTPAnalyzer.ILogEntry entry, ref bool discardIt)
        {
            eventTextBox.AppendText("\r\n" + System.DateTime.Now.ToString("HH:mm:ss:fff") + " OnNewEntry:" + entry.URL);
            Application.DoEvents();
        }


		private void LogOnUpdateEntry(HTTPAnalyzer.ILogEntry entry)
		{
			eventTextBox.AppendText("\r\n" + System.DateTime.Now.ToString("HH:mm:ss:fff") + " OnUpdateEntry:" + entry.URL);
			Application.DoEvents();
		}

        /// <summary>
        /// Each test uses a strict greater-than, so exactly 1024 bytes gives "1024 Bytes" and 1536
        /// gives "1.50 KB". Exactly 1048576 gives "1024.00 KB". Zero and negative values fall
        /// through to the Bytes form.
        /// </summary>
        public static string FormatByteSize(long bytes)
        {
            if (bytes > terabyte)
            {
                return ((double)bytes / terabyte).ToString("0.00 TB");
            }
            else if (bytes > gigabyte)
            {
                return ((double)bytes / gigabyte).ToString("0.00 GB");
            }
            else if (bytes > megabyte)
            {
                return ((double)bytes / (megabyte)).ToString("0.00 MB");
            }
            else if (bytes > kilobyte)
            {
                return ((double)bytes / (kilobyte)).ToString("0.00 KB");
            }

            return bytes + " Bytes";
        }


        /// <summary>
        /// The offset is in milliseconds and is shown as seconds with three decimals, so 1534
        /// becomes "1.534 s", using the current culture's decimal separator.
        /// </summary>
        private string FormatOffSetTime(int AOffSet)
        {
            return String.Format("{0:F3} s", (AOffSet / 1000.0));
        }

        /// <summary>
        /// An entry that has status 304 and also the "(Cache)" result is counted only once, because
        /// the two tests are joined with OR.
        /// </summary>
        private int GetTotalCachedFileCount(HTTPAnalyzer.ILog log)
        {
            int count = 0;
            foreach (ILogEntry entry in log)
            {
                if (entry.HTTPStatusCode == 304 || entry.Result == "(Cache)")
                {
                    count++;
                }
            }
            return count;
        }


        /// <summary>
        /// The counts and the URL list go to the URL tab. The two report helpers then fill the
        /// other tabs from the same log.
        /// </summary>
        private void LogInfo(HTTPAnalyzer.ILog log)
        {
            infoTextBox.AppendText("\r\n" + String.Format("{0} : {1}", "Total file received", log.Count));
            infoTextBox.AppendText("\r\n" + String.Format("{0} : {1}", "Total file read from cache (Result=\"Cache\" or \"304\")", GetTotalCachedFileCount(log)));
            infoTextBox.AppendText("\r\nURL List");

            foreach (ILogEntry entry in log)
            {
                infoTextBox.AppendText("\r\n" + String.Format("   {0}: {1} {2} {3}", entry.SeqNO, entry.Result, entry.Method, entry.URL));
            }


            LogTotalSummaryInfo(log);
            LogWebpageInfo(log);
        }

        /// <summary>
        /// Shared by the total report and each webpage, this writes to whichever box it is given.
        /// The status code list always gets a heading, but the error heading appears only when
        /// there is at least one error.
        /// </summary>
        private void LogSummaryInfo(TextBox textBox, ISummary summary)
        {
            textBox.AppendText("\r\n" + String.Format("  ElapsedTime: {0}", FormatOffSetTime(summary.ElapsedTime)));
            textBox.AppendText("\r\n" + String.Format("  BytesReceived: {0}", FormatByteSize(summary.BytesReceived)));
            textBox.AppendText("\r\n" + String.Format("  BytesSent: {0}", FormatByteSize(summary.BytesSent)));
            textBox.AppendText("\r\n" + String.Format("  CompressionSavedBytes: {0}", FormatByteSize(summary.CompressionSavedBytes)));
            textBox.AppendText("\r\n" + String.Format("  RoundTrips: {0}", summary.RoundTrips));
            textBox.AppendText("\r\n" + String.Format("  DNSLookUps: {0}", summary.DNSLookUps));
            textBox.AppendText("\r\n" + String.Format("  TCPConnects: {0}", summary.TCPConnects));

            textBox.AppendText("\r\n  Status Codes:");
            foreach (ISummaryResult result in summary.StatusCodes)
            {
                textBox.AppendText("\r\n" + String.Format("    {0} : {1}", result.Description, result.Count));
            }


            if (summary.Errors.Count > 0)
            {
                textBox.AppendText("\r\n  Error Codes:");
                foreach (ISummaryResult result in summary.Errors)
                {
                    textBox.AppendText("\r\n" + String.Format("    {0} : {1}", result.Description, result.Count));
                }
            }
        }



        /// <summary>
        /// A separator and the webpage count come before the log-wide summary, and a trailing blank
        /// line ends the block.
        /// </summary>
        private void LogTotalSummaryInfo(HTTPAnalyzer.ILog log)
        {
            totalSummaryTextBox.AppendText("\r\n========================================================");
            totalSummaryTextBox.AppendText("\r\nTotal Summary:");
            totalSummaryTextBox.AppendText("\r\n" + String.Format("Webpage Count: {0}", log.WebPages.Count));
            LogSummaryInfo(totalSummaryTextBox,log.Summary);
            totalSummaryTextBox.AppendText("\r\n");
        }

        

        /// <summary>
        /// Each page gets its timings and then its own summary block, followed by a blank line that
        /// separates pages.
        /// </summary>
        private void LogWebpageInfo(HTTPAnalyzer.ILog log)
        {
            webpageTextBox.AppendText("\r\n========================================================");
            webpageTextBox.AppendText("\r\nWebpage Infomation:");
            webpageTextBox.AppendText("\r\n" + String.Format("  Count: {0}", log.WebPages.Count));

            foreach (IWebpage page in log.WebPages)
            {
                webpageTextBox.AppendText("\r\n" + String.Format("  Webpage Title: {0}", page.Title));
                webpageTextBox.AppendText("\r\n" + String.Format("  PageLoadTime: {0}", FormatOffSetTime(page.PageLoadTime)));
                webpageTextBox.AppendText("\r\n" + String.Format("  DOMReadyTime: {0}", FormatOffSetTime(page.DOMReadyTime)));
                webpageTextBox.AppendText("\r\n" + String.Format("  NetworkTime: {0}", FormatOffSetTime(page.NetworkTime)));
                webpageTextBox.AppendText("\r\n" + String.Format("  IsUnGroupPage: {0}", page.IsUnGroupPage));

                LogSummaryInfo(webpageTextBox, page.Summary);
                webpageTextBox.AppendText("\r\n");

            }
        }
	}
}
