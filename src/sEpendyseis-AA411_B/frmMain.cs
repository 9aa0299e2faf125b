/*
 * Drives a browser through Selenium to fill in an online application, using settings read from
 * sample.xml in the executable's folder. A Start click loads the settings, opens the chosen
 * browser, logs in, opens the first listed submission for editing, and then handles each step
 * section present in the settings: it opens that section from the main menu, fills its forms and
 * returns home. All page work is done by building JavaScript strings and running them through the
 * shared js executor, with mDelay pauses of mSpeed milliseconds and WebDriverWait polls between
 * actions. LoadDrivers must run before any other browser helper, because it creates driver, wait,
 * waitMore and js. Everything runs on the UI thread, so mlog pumps messages to keep the log box
 * updated.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.IE;
using OpenQA.Selenium.Support.UI;
using System.Xml.Serialization;

namespace sEpendyseis_AA411_B
{
    public partial class frmMain : Form
    {

        /// <summary>
        /// Browser session created by LoadDrivers; every navigation and element lookup goes through
        /// it, so it stays null until Start has called LoadDrivers.
        /// </summary>
        IWebDriver driver;
        /// <summary>
        /// Polls for up to 30 seconds; created in LoadDrivers together with the driver.
        /// </summary>
        WebDriverWait wait;
        /// <summary>
        /// Polls for up to 180 seconds and is used for the slow loads after opening an edit row,
        /// switching a tab or adding an attachment. WebDriverWait ignores NotFoundException between
        /// polls, so a FindElement inside its condition just retries until the element appears or
        /// the time runs out.
        /// </summary>
        WebDriverWait waitMore;
        /// <summary>
        /// Same object as driver, seen as a script runner; it is null if the driver does not
        /// implement IJavaScriptExecutor.
        /// </summary>
        IJavaScriptExecutor js;

        public frmMain()
        {
            InitializeComponent();
        }
        //===========================================================
        //===========================================================
        //===========================================================      
        private void btnStart_Click(object sender, EventArgs e)
        {
            ependyseisAA411B m_pre;
            // Settings come first: the browser choice, URL, credentials, speed and every form
            // value are taken from this object.
            m_pre = LoadSettings();

            string mAction;

            // Creates driver, the two waits and js; every later call depends on them.
            LoadDrivers(m_pre.mBrowser);
            
            // Fixed entry sequence: log in, open the list for the call, pick its first row and
            // switch it to edit mode. Each step waits mSpeed rather than checking the page, so a
            // slow site may need a larger mSpeed.
            GoToMainPanel(m_pre);
            GoToAddNew(m_pre);
            GoToFirstEntry(m_pre);

            GoToEdit(m_pre);

            // Each optional section below runs only when its node exists in the XML, and inside it
            // each sub-form runs only when its own node exists; a missing node leaves that part of
            // the application untouched.
            if (m_pre.Step03 != null)
            {
                
                // The text must equal the link's innerText exactly, including case and spacing, or
                // no link is clicked and the following steps act on whatever page is current.
                clickMainMenuItem(m_pre, "ΕΙΔΙΚΑ ΣΤΟΙΧΕΙΑ");

                if (m_pre.Step03.itm03 != null)
                {
                    //Click On Αδειες Λειτουργίας
                    ClickFirstButton(m_pre);

                    // ClickFirstButton has clicked the row button only if exactly one exists;
                    // FillStep03Itm03 then clicks the first button in the table body itself before
                    // filling.
                    FillStep03Itm03(m_pre);
                }

                if (m_pre.Step03.itm03b != null)
                {
                    
                    //Click On Ζώα
                    mAction = clickElement("#naviImage3");
                    // The icon is clicked without a catch, so if it is absent the script error
                    // propagates out of this handler and the run stops here.
                    js.ExecuteScript(mAction);

                    FillStep03Itm03b(m_pre);
                }

                // Goes back through naviImage1 so that the next section's link can be looked up by
                // clickMainMenuItem on the menu page.
                GoToHome(m_pre);
            }



            if (m_pre.Step04 != null)
            {
                clickMainMenuItem(m_pre, "ΣΤΟΙΧΕΙΑ ΓΕΩΡΓΙΚΗΣ ΕΚΜΕΤΑΛΛΕΥΣΗΣ");

                if (m_pre.Step04.itm04b != null)
                {
                    //Click On Ζώα
                    mAction = clickElement("#naviImage3");
                    // Same icon click as in the previous section, here on the farm-data page; no
                    // catch surrounds it either.
                    js.ExecuteScript(mAction);

                    FillStep04Itm04b(m_pre);
                }

                GoToHome(m_pre);
            }


            if (m_pre.Step08 != null)
            {
                // The whole heading text, including the slash, must match the link text exactly.
                clickMainMenuItem(m_pre, "ΠΙΝΑΚΑΣ ΣΥΝΗΜΜΕΝΩΝ ΕΓΓΡΑΦΩΝ/ΑΠΟΔΟΧΗ ΟΡΩΝ ΚΑΙ ΠΡΟΫΠΟΘΕΣΕΩΝ");

                if (m_pre.Step08.itm08 != null)
                {
                    // Attachments are added first, then the tab handled by FillStep08b; both run
                    // on the page opened by the menu click above.
                    FillStep08(m_pre);
                }

                if (m_pre.Step08.itm08b != null)
                {
                    FillStep08b(m_pre);
                }

                GoToHome(m_pre);
            }
        }


        /// <summary>
        /// Deserializes sample.xml from the executable's folder into the settings object. A missing
        /// or malformed file is reported in the log and in a message box before the application is
        /// asked to close.
        /// </summary>
        private ependyseisAA411B LoadSettings()
        {
            string sXML = "";
            ependyseisAA411B m_pre = new ependyseisAA411B();


            if(!System.IO.File.Exists(Path.Combine(Application.StartupPath, "sample.xml")))
            {
                var msg = "Δεν βρέθηκε το αρχείο sample.xml! H εφαρμογή θα τερματιστεί!";
                // mlog writes to the text box and to the day's log file, so the reason is kept on
                // disk as well as shown.
                mlog(msg);
                MessageBox.Show(msg, "Προσοχή!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            

            // The whole file is read into a string first, so the file is closed before
            // deserialization starts.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(Path.Combine(Application.StartupPath, "sample.xml")))
            {
                sXML = sr.ReadToEnd();
            }

            // XmlSerializer maps XML elements onto the public members of ependyseisAA411B.
            // Elements it does not know are skipped, while malformed XML or values that do not
            // convert raise an InvalidOperationException, caught below.
            XmlSerializer deserializer = new XmlSerializer(typeof(ependyseisAA411B));
            using (TextReader reader = new StringReader(sXML))
            {
                try
                {
                    m_pre = (ependyseisAA411B)deserializer.Deserialize(reader);
                }
                catch (Exception ex)
                {
                    mlog(ex.Message);
                    var msg = "Tο αρχείο sample.xml δεν έχει την αναμενόμενη μορφή!" + Environment.NewLine + ex.Message + Environment.NewLine + "H εφαρμογή θα τερματιστεί!";
                    MessageBox.Show(msg, "Προσοχή!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    // Application.Exit only asks the message loops to close and returns, so this
                    // rethrow is what keeps btnStart_Click from going on with the
                    // default-constructed settings.
                    throw;
                }
            }

            return m_pre;
        }

        /// <summary>
        /// Shows a message in the on-screen log, then appends it with a yy.MM.dd HH:mm:ss timestamp
        /// to one file per day, Log_yy.MM.dd.txt, in the executable's folder.
        /// </summary>
        private void mlog(string s)
        {
            txtLog.AppendText(s + Environment.NewLine);
            // The automation blocks the UI thread with Thread.Sleep and Selenium calls; DoEvents
            // lets the text box repaint, so progress shows while the run is going.
            Application.DoEvents();


            StreamWriter sw = null;
            var fileName = "Log_" + DateTime.Now.ToString("yy.MM.dd") + ".txt";
            var LogFile = System.IO.Path.Combine(Application.StartupPath, fileName);
            // Opened in append mode with UTF-8, so the Greek messages are stored correctly and
            // earlier lines of the same day are kept; the file is reopened and closed on every
            // call.
            sw = new StreamWriter(LogFile, true, System.Text.Encoding.UTF8);

            // Only the file copy carries the timestamp; the text box received the bare message
            // above.
            s = DateTime.Now.ToString("yy.MM.dd HH:mm:ss") + " " + s;
            sw.WriteLine(s);
            sw.Close();

        }

        /// <summary>
        /// Blocks the calling UI thread for aDelay milliseconds, or one second when no value is
        /// given. Callers pass mSpeed, so one setting scales every pause.
        /// </summary>
        private void mDelay(int aDelay=1000)
        {
            System.Threading.Thread.Sleep(aDelay);
        }

        /// <summary>
        /// Matches only the exact lowercase names chrome and firefox; any other value, including
        /// null or a capitalised name, starts Internet Explorer.
        /// </summary>
        private void LoadDrivers(string mBrowser)
        {
            if (mBrowser == "chrome")
            {
                var chromeDriverService = ChromeDriverService.CreateDefaultService();
                // The 180-second command timeout lets single driver commands, such as a slow page
                // load, run that long before the driver gives up.
                driver = new ChromeDriver(chromeDriverService, new ChromeOptions(), TimeSpan.FromSeconds(180));
            }
            else if (mBrowser == "firefox")
            {
                driver = new FirefoxDriver();
            }
            else
            {
                driver = new InternetExplorerDriver();
                driver.Manage().Timeouts().ImplicitWait.Add(new TimeSpan(0, 0, 50));
            }

            // Both waits poll every half second by default; only the total time differs.
            wait = new WebDriverWait(driver, TimeSpan.FromSeconds(30));
            waitMore = new WebDriverWait(driver, TimeSpan.FromSeconds(180));
            js = driver as IJavaScriptExecutor;

        }

        /// <summary>
        /// Opens the base URL and signs in by writing the credentials straight into the login
        /// form's fields and clicking its button with scripts.
        /// </summary>
        private void GoToMainPanel(ependyseisAA411B m_pre)
        {
            string url = m_pre.mUrl;

            mlog("Procedure Started");
            // GoToUrl returns once the browser reports the load; the fixed pause then gives
            // scripts on the page extra time before the fields are touched.
            driver.Navigate().GoToUrl(url);
            mDelay(m_pre.mSpeed);

            // 1. ΣΥΝΔΕΣΗ
            js.ExecuteScript("document.getElementById('LoginControl1_txtLoginName').value = arguments[0];", m_pre.mUsername ?? "");
            // Like the login name above, the value is passed as a script argument rather than
            // pasted into the script text, so quotes or backslashes in a password need no
            // escaping; a null setting leaves the field empty.
            js.ExecuteScript("document.getElementById('LoginControl1_txtPassword').value = arguments[0];", m_pre.mPassword ?? "");
            js.ExecuteScript("document.getElementById('LoginControl1_btnLogin').click();");
            mDelay(m_pre.mSpeed);


            mlog("Logged In!");
        }

        /// <summary>
        /// Opens the list page for the call under the base URL and clicks the first input whose
        /// initial value equals the continue label.
        /// </summary>
        private void GoToAddNew(ependyseisAA411B m_pre)
        {
            // Built by plain string concatenation, so mUrl must end with a slash for the path to
            // join correctly.
            string url = m_pre.mUrl + "SAMIS/Common/Controls/SubmissionCallInfo/sbel_additional.list?callid=208";
            string mAction;

            mlog("Procedure Started");
            driver.Navigate().GoToUrl(url);
            mDelay(m_pre.mSpeed);

            mAction = "";
            // The script scans every input on the page, logs each defaultValue to the browser
            // console and clicks only the first match; with no match it does nothing and no error
            // reaches C#.
            mAction = " \r\n                    var ctl = document.getElementsByTagName('input');\r\n\r\n                    var idx = -1;\r\n\r\n                    for ( i = 0; i < ctl.length; i++) {\r\n                      console.log(ctl[i].defaultValue);\r\n                      if(ctl[i].defaultValue == 'Συνέχεια'){\r\n                         idx = i;\r\n                         break;                      \r\n                       }\r\n                    }\r\n                    \r\n                    if(idx >=0 ){\r\n                      ctl[idx].click();                      \r\n                    }\r\n                    \r\n                    ";
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Pauses, then clicks naviImage1. Any script error, for example when the icon is absent
        /// and ctl[0] is undefined, is logged instead of thrown, so the run goes on with the next
        /// section.
        /// </summary>
        private void GoToHome(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";
            mAction = clickElement("#naviImage1");

            try
            {
                js.ExecuteScript(mAction);
            }
            catch (Exception ex)
            {
                mlog(ex.Message);
            }
            
        }

        /// <summary>
        /// Clicks the first element of class cspbItm whose visible text equals the edit label; when
        /// none matches, nothing happens and no error is raised.
        /// </summary>
        private void GoToEdit(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            mAction = " \r\n                    var ctl = document.getElementsByClassName('cspbItm');\r\n\r\n                    var idx = -1;\r\n\r\n                    for ( i = 0; i < ctl.length; i++) {                      \r\n                      if(ctl[i].innerText == 'Επεξεργασία'){\r\n                         idx = i;\r\n                         break;                      \r\n                       }\r\n                    }\r\n                    \r\n                    if(idx >=0 ){\r\n                      ctl[idx].click();                      \r\n                    }\r\n                    \r\n                    ";
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Opens the general-information link on the main menu. It works like clickMainMenuItem
        /// with a fixed label, but with no pause afterwards.
        /// </summary>
        private void GoToSTEP_01(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            mAction = " \r\n                    var ctl = document.querySelectorAll('.formLabelStyle A');\r\n\r\n                    var idx = -1;\r\n\r\n                    for ( i = 0; i < ctl.length; i++) {                      \r\n                      if(ctl[i].innerText == 'ΓΕΝΙΚΑ ΣΤΟΙΧΕΙΑ ΠΡΟΚΗΡΥΞΗΣ'){\r\n                         idx = i;\r\n                         break;                      \r\n                       }\r\n                    }\r\n                    \r\n                    if(idx >=0 ){\r\n                      ctl[idx].click();                      \r\n                    }\r\n                    \r\n                    ";
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Pauses twice, then clicks the button in #dataTable only when exactly one exists; with
        /// none or several it does nothing. The script is the same as in ClickFirstButton.
        /// </summary>
        private void GoToSTEP_02(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            mDelay(m_pre.mSpeed);
            mAction = " \r\n                    var ctl = document.querySelectorAll('#dataTable button');\r\n\r\n                    var idx = -1;\r\n\r\n                    \r\n                    \r\n                    if(ctl.length == 1 ){\r\n                      ctl[0].click();                      \r\n                    }\r\n                    \r\n                    ";
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Clicks the link in row 0 of the list grid, then pauses so the submission page can load
        /// before GoToEdit looks for the edit item.
        /// </summary>
        private void GoToFirstEntry(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            mAction = clickElement("#Indexselect1xuwgListIndex_r_0 a");
            js.ExecuteScript(mAction);
            mDelay(m_pre.mSpeed);
        }

        /// <summary>
        /// Pauses, then clicks the button in #dataTable only when exactly one button is present;
        /// otherwise the page is left as it is.
        /// </summary>
        private void ClickFirstButton(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            mAction = " \r\n                    var ctl = document.querySelectorAll('#dataTable button');\r\n\r\n                    var idx = -1;\r\n\r\n                    \r\n                    \r\n                    if(ctl.length == 1 ){\r\n                      ctl[0].click();                      \r\n                    }\r\n                    \r\n                    ";
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Returns, without running it, a script that sets the value property of the first element
        /// matching the CSS selector elem to mValue. The selector sits inside single quotes in the
        /// script, so it must not contain a single quote.
        /// </summary>
        private string setValueOfElement(string elem, string mValue)
        {
            var mAction = "";

            // mValue goes inside a JavaScript template literal. Backslashes are doubled first, so
            // the escapes added next are not escaped again; then backtick and dollar are escaped,
            // so the text cannot close the literal or start a substitution. Example: the text 5$
            // becomes 5\$ in the script and reaches the page as 5$. Null is treated as empty.
            mValue = (mValue ?? "").Replace("\\", "\\\\").Replace("`", "\\`").Replace("$", "\\$");
            // Only ctl[0] is used. If nothing matches, ctl[0] is undefined, the script throws and
            // ExecuteScript raises a WebDriver exception in C#. For a select, the value must equal
            // an option's value attribute or no option is selected, and the assignment itself
            // fires no input or change event.
            mAction = " \r\n                    var ctl = document.querySelectorAll('" + elem + "');\r\n\r\n                    var idx = -1;\r\n\r\n                    for ( i = 0; i < ctl.length; i++) {                      \r\n                      //if(ctl[i].innerText == 'ΣΤΟΙΧΕΙΑ ΔΙΚΑΙΟΥΧΟΥ – ΦΟΡΕΑ'){\r\n                      //   idx = i;\r\n                      //   break;                      \r\n                      // }\r\n                    }\r\n                    \r\n                    //if(idx >=0 ){\r\n                    //  ctl[idx].click();                      \r\n                    //}\r\n                    ctl[0].value = `" + mValue + "`;\r\n                    ";
            return mAction;
        }

        /// <summary>
        /// Returns a script that clicks the first element matching elem. The same quoting rule
        /// applies as in setValueOfElement, and the same exception is raised when nothing matches.
        /// </summary>
        private string clickElement(string elem)
        {
            var mAction = "";

            mAction = " \r\n                    var ctl = document.querySelectorAll('" + elem + "');\r\n\r\n                    var idx = -1;\r\n\r\n                    for ( i = 0; i < ctl.length; i++) {                      \r\n                      //if(ctl[i].innerText == 'ΣΤΟΙΧΕΙΑ ΔΙΚΑΙΟΥΧΟΥ – ΦΟΡΕΑ'){\r\n                      //   idx = i;\r\n                      //   break;                      \r\n                      // }\r\n                    }\r\n                    \r\n                    //if(idx >=0 ){\r\n                    //  ctl[idx].click();                      \r\n                    //}\r\n                    ctl[0].click();\r\n                    ";
            return mAction;
        }

        /// <summary>
        /// Pauses, clicks the first menu link whose innerText equals itm, and pauses again so the
        /// section page can load. itm is placed inside single quotes in the script, so it must not
        /// contain one; no match means no click and no error.
        /// </summary>
        private void clickMainMenuItem(ependyseisAA411B m_pre, string itm)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            mAction = " \r\n                    var ctl = document.querySelectorAll('.formLabelStyle A');\r\n\r\n                    var idx = -1;\r\n\r\n                    for ( i = 0; i < ctl.length; i++) {                      \r\n                      if(ctl[i].innerText == '" + itm + "'){\r\n                         idx = i;\r\n                         break;                      \r\n                       }\r\n                    }\r\n                    \r\n                    if(idx >=0 ){\r\n                      ctl[idx].click();                      \r\n                    }\r\n                    \r\n                    ";
            js.ExecuteScript(mAction);
            mDelay(m_pre.mSpeed);
        }

        /// <summary>
        /// Fills the first sub-form of the special-data section. It opens the first row's edit
        /// form, waits up to 180 seconds for a select to appear, writes one date and ten graded
        /// values, then saves with the update button.
        /// </summary>
        private void FillStep03Itm03(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            //Click on first button - 
            mAction = clickElement("#dataTable tbody button");
            js.ExecuteScript(mAction);

            //Wait !!! 
            waitMore.Until(d => d.FindElement(By.TagName("select")));

            //=========================================            
            //editTable
            
            ///<summary> ΤΥΠΟΣ ΑΔΕΙΑΣ ΛΕΙΤΟΥΡΓΙΑΣ:</summary>
            mAction = setValueOfElement("#editTable .DateVal1 input", m_pre.Step03.itm03.itm03DateVal1);
            // The wait above only checks that some select exists anywhere in the page, not that
            // every #editTable control has rendered; each assignment below throws if its control
            // is missing.
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Όχλησης: </summary>
            mAction = setValueOfElement("#editTable .IntVal1 select", m_pre.Step03.itm03.itm03IntVal1);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Μόλυνσης Νερού: </summary>
            mAction = setValueOfElement("#editTable .IntVal2 select", m_pre.Step03.itm03.itm03IntVal2);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Μόλυνσης Αέρα: </summary>
            mAction = setValueOfElement("#editTable .IntVal3 select", m_pre.Step03.itm03.itm03IntVal3);
            js.ExecuteScript(mAction);

            ///<summary> Ηχορύπανση: </summary>
            mAction = setValueOfElement("#editTable .IntVal4 select", m_pre.Step03.itm03.itm03IntVal4);
            js.ExecuteScript(mAction);

            ///<summary> Παραμόρφωση Τοπίου: </summary>
            mAction = setValueOfElement("#editTable .IntVal5 select", m_pre.Step03.itm03.itm03IntVal5);
            js.ExecuteScript(mAction);

            ///<summary> Οπτική Όχληση: </summary>
            mAction = setValueOfElement("#editTable .IntVal6 select", m_pre.Step03.itm03.itm03IntVal6);
            js.ExecuteScript(mAction);

            ///<summary> Ανάγκη Ειδικής Διαχείρισης Αποβλήτων: </summary>
            mAction = setValueOfElement("#editTable .IntVal7 select", m_pre.Step03.itm03.itm03IntVal7);
            js.ExecuteScript(mAction);

            ///<summary> Επανιστάμενες Οδοί: </summary>
            mAction = setValueOfElement("#editTable .IntVal8 select", m_pre.Step03.itm03.itm03IntVal8);
            js.ExecuteScript(mAction);

            ///<summary> Κυκλοφοριακή Ανάγκη Αποθηκεύσεων: </summary>
            mAction = setValueOfElement("#editTable .IntVal9 select", m_pre.Step03.itm03.itm03IntVal9);
            js.ExecuteScript(mAction);
            
            ///<summary> Κυκλοφοριακή Ανάγκη Αποθηκεύσεων: </summary>
            mAction = setValueOfElement("#editTable .IntVal10 select", m_pre.Step03.itm03.itm03IntVal10);
            js.ExecuteScript(mAction);

            // Gives the page mSpeed milliseconds after the last assignment before the update
            // button is clicked.
            mDelay(m_pre.mSpeed);

            //Click on update button
            mAction = clickElement("#editTable .update-button button");
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Same pattern as FillStep03Itm03 for the second sub-form: nine graded select values and
        /// seven decimal inputs are written in page order, then saved.
        /// </summary>
        private void FillStep03Itm03b(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            //Click on first button - 
            mAction = clickElement("#dataTable tbody button");
            js.ExecuteScript(mAction);

            //Wait !!! 
            waitMore.Until(d => d.FindElement(By.TagName("select")));

            //=========================================            
            //editTable

            ///<summary> Κατηγορία Όχλησης: </summary>
            mAction = setValueOfElement("#editTable .IntVal1 select", m_pre.Step03.itm03b.itm03bIntVal1);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Όχλησης: </summary>
            mAction = setValueOfElement("#editTable .IntVal2 select", m_pre.Step03.itm03b.itm03bIntVal2);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Ρύπανσης Νερού:  </summary>
            mAction = setValueOfElement("#editTable .IntVal3 select", m_pre.Step03.itm03b.itm03bIntVal3);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Ρύπανσης Εδάφους: </summary>
            mAction = setValueOfElement("#editTable .IntVal4 select", m_pre.Step03.itm03b.itm03bIntVal4);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Ρύπανσης Αέρα: </summary>
            mAction = setValueOfElement("#editTable .IntVal5 select", m_pre.Step03.itm03b.itm03bIntVal5);
            js.ExecuteScript(mAction);

            ///<summary> Βαθμός Ηχορύπανσης: </summary>
            mAction = setValueOfElement("#editTable .IntVal6 select", m_pre.Step03.itm03b.itm03bIntVal6);
            js.ExecuteScript(mAction);

            ///<summary> Χωροθέτηση Μέσα Σε Ευαίσθητες Περιοχές: </summary>
            mAction = setValueOfElement("#editTable .IntVal7 select", m_pre.Step03.itm03b.itm03bIntVal7);
            js.ExecuteScript(mAction);

            ///<summary> Ύπαρξη Επιβαρημένης Περιοχής – Μηχανισμός 
				  //    Απομάκρυνσης Κατασκευών Από Ζώα: </summary>
            mAction = setValueOfElement("#editTable .IntVal8 select", m_pre.Step03.itm03b.itm03bIntVal8);
            js.ExecuteScript(mAction);

            ///<summary> Ικανότητα (Τόνων): </summary>
            mAction = setValueOfElement("#editTable .DecVal1 input", m_pre.Step03.itm03b.itm03bDecVal1);
            // The decimal fields are text inputs, so the XML text is written as it is; the number
            // format, such as the decimal separator, must already be one the page accepts.
            js.ExecuteScript(mAction);

            ///<summary> Ικανότητα (Κεφαλιών): </summary>
            mAction = setValueOfElement("#editTable .DecVal2 input", m_pre.Step03.itm03b.itm03bDecVal2);
            js.ExecuteScript(mAction);

            ///<summary> Ικανότητα Max (Κεφαλιών): </summary>
            mAction = setValueOfElement("#editTable .DecVal3 input", m_pre.Step03.itm03b.itm03bDecVal3);
            js.ExecuteScript(mAction);

            ///<summary> Απόσταση Από Οικισμό: </summary>
            mAction = setValueOfElement("#editTable .DecVal4 input", m_pre.Step03.itm03b.itm03bDecVal4);
            js.ExecuteScript(mAction);

            ///<summary> Επιφάνεια (Στρέμματα): </summary>
            mAction = setValueOfElement("#editTable .DecVal5 input", m_pre.Step03.itm03b.itm03bDecVal5);
            js.ExecuteScript(mAction);

            ///<summary> Απόσταση Βαθμού Οχλητικότητας: </summary>
            mAction = setValueOfElement("#editTable .DecVal6 input", m_pre.Step03.itm03b.itm03bDecVal6);
            js.ExecuteScript(mAction);

            ///<summary> Ανάγκη Επέκτασης Στο Μέλλον (%): </summary>
            mAction = setValueOfElement("#editTable .DecVal7 input", m_pre.Step03.itm03b.itm03bDecVal7);
            js.ExecuteScript(mAction);

            ///<summary> Ανάγκη Χωροθέτησης Σε Επιβαρημένη
				   //   Περιοχή: </summary>
            mAction = setValueOfElement("#editTable .IntVal9 select", m_pre.Step03.itm03b.itm03bIntVal9);
            js.ExecuteScript(mAction);

            mDelay(m_pre.mSpeed);

            //Click on update button
            mAction = clickElement("#editTable .update-button button");
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Fills the farm-data tables. For each list present in the settings it uses the matching
        /// tab (the plant list on the tab already shown, the others on tabs td1, td2 and td3) and
        /// waits for the loading indicator to hide. For every entry it then clicks add new, writes
        /// the fields and saves with the update button.
        /// </summary>
        private void FillStep04Itm04b(ependyseisAA411B m_pre)
        {
            // The wait after this pause needs an element with id loadingInfo to exist and succeeds
            // once it is hidden; if the element is missing, FirstOrDefault gives null and the
            // resulting exception ends the run.
            mDelay(m_pre.mSpeed);

            var mAction = "";

            //Wait Until page loads
            waitMore.Until(d =>d.FindElements(By.Id("loadingInfo")).FirstOrDefault().Displayed == false);

            // ΦΥΤΙΚΗ ΠΑΡΑΓΩΓΗ
            if (m_pre.Step04.itm04b.fytiki != null)
            {
                // Plant rows are added only when the list has at least one entry.
                if (m_pre.Step04.itm04b.fytiki.Count() > 0)
                {
                    // Each entry adds a fresh row: add new opens an empty edit form, its fields
                    // are written, and update saves it before the next add.
                    foreach (ependyseisStep04Itm04bFytiki itm4bf in m_pre.Step04.itm04b.fytiki)
                    {
                        // ΠΡΟΣΘΗΚΗ
                        mAction = clickElement("#dataTable .addnew-button button");
                        js.ExecuteScript(mAction);

                        ///<summary> ΔΗΜΟΣ </summary>
                        mAction = setValueOfElement("#editTable .Location select", itm4bf.f_selGen);
                        js.ExecuteScript(mAction);

                        ///<summary> ΘΕΣΗ </summary>
                        mAction = setValueOfElement("#editTable .GenCode select", itm4bf.f_GenCode);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΕΡΙΟΧΗ/ΚΟΙΝΟΤΗΤΑ </summary>
                        mAction = setValueOfElement("#editTable .Code select", itm4bf.f_Code);
                        js.ExecuteScript(mAction);

                        ///<summary> ΣΥΝΟΛΙΚΗ ΕΠΙΦΑΝΕΙΑ </summary>
                        mAction = setValueOfElement("#editTable .Surface input", itm4bf.f_Surface);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΟΣΟΣΤΟ ΙΔΙΟΚΤΗΣΙΑΣ </summary>
                        mAction = setValueOfElement("#editTable .OwnershipPct input", itm4bf.f_OwnershipPct);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΕΡΙΓΡΑΦΗ ΤΥΠΟΥ ΠΑΡΑΓΩΓΗΣ </summary>
                        mAction = setValueOfElement("#editTable .ProductionType select", itm4bf.f_ProductionType);
                        js.ExecuteScript(mAction);

                        ///<summary> ΜΕΘΟΔΟΣ ΚΑΛΛΙΕΡΓΕΙΑΣ/ΠΑΡΑΓΩΓΗΣ </summary>
                        mAction = setValueOfElement("#editTable .ProductionMethod select", itm4bf.f_ProductionMethod);
                        js.ExecuteScript(mAction);

                        ///<summary> ΚΑΛΛΙΕΡΓΗΣΙΜΗ Ν. Χ. ΕΚΤΑΣΗ </summary>
                        mAction = setValueOfElement("#editTable .NewCaltivation input", itm4bf.f_NewCaltivation);
                        js.ExecuteScript(mAction);

                        mDelay(m_pre.mSpeed);
                        mAction = clickElement("#editTable .update-button button");
                        js.ExecuteScript(mAction);
                    }

                }
            }
            // ΖΩΙΚΗ ΠΑΡΑΓΩΓΗ
            if (m_pre.Step04.itm04b.zoiki != null)
            {
                // Count() is never negative, so tab td1 is opened whenever the list node is
                // present, even if the list has no entries.
                if (m_pre.Step04.itm04b.zoiki.Count() >= 0)
                {
                    // ΑΙΓΟΠΑΡΑΓΩΓΕΣ
                    mAction = clickElement("#step42_uwtContainertd1");
                    js.ExecuteScript(mAction);

                    //Wait Until page loads
                    waitMore.Until(d => d.FindElements(By.Id("loadingInfo")).FirstOrDefault().Displayed == false);

                    

                    foreach (ependyseisStep04Itm04bZoiki itm4bf in m_pre.Step04.itm04b.zoiki)
                    {
                        // ΠΡΟΣΘΗΚΗ
                        mAction = clickElement("#dataTable .addnew-button button");
                        js.ExecuteScript(mAction);

                        ///<summary> ΑΡΙΘΜΟΣ ΜΗΤΡΩΟΥ ΕΚΤΡΟΦΕΙΑΣ </summary>
                        mAction = setValueOfElement("#editTable .FarmCode input", itm4bf.z_FarmCode);
                        js.ExecuteScript(mAction);

                        ///<summary> Δ.Ε. ΥΠΑΡΞΗΣ ΓΕΩΡΓ. ΕΚΜΕΤΑΛ. </summary>
                        mAction = setValueOfElement("#editTable .Location select", itm4bf.z_Location);
                        js.ExecuteScript(mAction);

                        ///<summary> ΘΕΣΗ </summary>
                        mAction = setValueOfElement("#editTable .GenCode select", itm4bf.z_GenCode);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΕΡΙΟΧΗ/ΚΟΙΝΟΤΗΤΑ </summary>
                        mAction = setValueOfElement("#editTable .Code select", itm4bf.z_Code);
                        js.ExecuteScript(mAction);

                        ///<summary> ΚΩΔΙΚΟΣ ΖΩΙΚΟΥ ΚΕΦΑΛΑΙΟΥ </summary>
                        mAction = setValueOfElement("#editTable .CattleCount input", itm4bf.z_CattleCount);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΕΡΙΓΡΑΦΗ ΤΥΠΟΥ ΠΑΡΑΓΩΓΗΣ </summary>
                        mAction = setValueOfElement("#editTable .ProductionType select", itm4bf.z_ProductionType);
                        js.ExecuteScript(mAction);

                        ///<summary> ΜΕΘΟΔΟΣ ΕΚΤΡΟΦΗΣ/ΠΑΡΑΓΩΓΗΣ </summary>
                        mAction = setValueOfElement("#editTable .ProductionMethod select", itm4bf.z_ProductionMethod);
                        js.ExecuteScript(mAction);

                        mDelay(m_pre.mSpeed);
                        mAction = clickElement("#editTable .update-button button");
                        js.ExecuteScript(mAction);
                    }
                }
            }

            if (m_pre.Step04.itm04b.melissok != null)
            {
                // As with the previous list, tab td2 is opened whenever the node is present, even
                // with no entries.
                if (m_pre.Step04.itm04b.melissok.Count() >= 0)
                {
                    // MELISOKOMIKA
                    mAction = clickElement("#step42_uwtContainertd2");
                    js.ExecuteScript(mAction);

                    //Wait Until page loads
                    waitMore.Until(d => d.FindElements(By.Id("loadingInfo")).FirstOrDefault().Displayed == false);

                    foreach (ependyseisStep04Itm04bMelissok itm4bf in m_pre.Step04.itm04b.melissok)
                    {
                        // ΠΡΟΣΘΗΚΗ
                        mAction = clickElement("#dataTable .addnew-button button");
                        js.ExecuteScript(mAction);

                        ///<summary> ΑΡΙΘΜΟΣ ΜΗΤΡΩΟΥ ΕΚΤΡΟΦΕΙΑΣ </summary>
                        mAction = setValueOfElement("#editTable .FarmCode input", itm4bf.z_FarmCode);
                        js.ExecuteScript(mAction);

                        ///<summary> Δ.Ε. ΥΠΑΡΞΗΣ ΓΕΩΡΓ. ΕΚΜΕΤΑΛ. </summary>
                        mAction = setValueOfElement("#editTable .Location select", itm4bf.z_Location);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΛΗΘΟΣ ΚΕΦΑΛΩΝ ΕΝΕΡΓΗ ΖΩΙΚΗ ΜΟΝΑΔΑ </summary>
                        mAction = setValueOfElement("#editTable .CattleCount input", itm4bf.z_CattleCount);
                        js.ExecuteScript(mAction);

                        ///<summary> ΜΕΘΟΔΟΣ ΕΚΤΡΟΦΗΣ/ΠΑΡΑΓΩΓΗΣ </summary>
                        mAction = setValueOfElement("#editTable .ProductionMethod select", itm4bf.z_ProductionMethod);
                        js.ExecuteScript(mAction);

                        ///<summary> ΤΥΠΟΣ ΚΕΦΑΛΑΙΟΥ </summary>
                        mAction = setValueOfElement("#editTable .ProductionType select", itm4bf.z_ProductionType);
                        js.ExecuteScript(mAction);

                        mDelay(m_pre.mSpeed);
                        mAction = clickElement("#editTable .update-button button");
                        js.ExecuteScript(mAction);
                    }
                }
            }

            if (m_pre.Step04.itm04b.shrotrofia != null)
            {
                // Tab td3 is likewise opened whenever the node is present, and one row is added
                // for each entry.
                if (m_pre.Step04.itm04b.shrotrofia.Count() >= 0)
                {
                    // SHROTROFEIA
                    mAction = clickElement("#step42_uwtContainertd3");
                    js.ExecuteScript(mAction);

                    //Wait Until page loads
                    waitMore.Until(d => d.FindElements(By.Id("loadingInfo")).FirstOrDefault().Displayed == false);

                    foreach (ependyseisStep04Itm04bShrotrofia itm4bf in m_pre.Step04.itm04b.shrotrofia)
                    {
                        // ΠΡΟΣΘΗΚΗ
                        mAction = clickElement("#dataTable .addnew-button button");
                        js.ExecuteScript(mAction);

                        ///<summary> ΑΡΙΘΜΟΣ ΜΗΤΡΩΟΥ ΕΚΤΡΟΦΕΙΑΣ </summary>
                        mAction = setValueOfElement("#editTable .FarmCode input", itm4bf.z_FarmCode);
                        js.ExecuteScript(mAction);

                        ///<summary> Δ.Ε. ΥΠΑΡΞΗΣ ΓΕΩΡΓ. ΕΚΜΕΤΑΛ. </summary>
                        mAction = setValueOfElement("#editTable .Location select", itm4bf.z_Location);
                        js.ExecuteScript(mAction);

                        ///<summary> ΠΛΗΘΟΣ ΚΕΦΑΛΩΝ ΕΝΕΡΓΗ ΖΩΙΚΗ ΜΟΝΑΔΑ </summary>
                        mAction = setValueOfElement("#editTable .CattleCount input", itm4bf.z_CattleCount);
                        js.ExecuteScript(mAction);

                        ///<summary> ΤΥΠΟΣ ΚΕΦΑΛΑΙΟΥ </summary>
                        mAction = setValueOfElement("#editTable .ProductionType select", itm4bf.z_ProductionType);
                        js.ExecuteScript(mAction);

                        ///<summary> ΜΕΘΟΔΟΣ ΕΚΤΡΟΦΗΣ/ΠΑΡΑΓΩΓΗΣ </summary>
                        mAction = setValueOfElement("#editTable .ProductionMethod select", itm4bf.z_ProductionMethod);
                        js.ExecuteScript(mAction);

                        mDelay(m_pre.mSpeed);
                        mAction = clickElement("#editTable .update-button button");
                        js.ExecuteScript(mAction);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one attachment row for each entry in itm08. The page names each row's controls with
        /// a ctrlN index, and the index of the row about to be created is taken from the table
        /// panel's row count before add is clicked.
        /// </summary>
        private void FillStep08(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            //Wait Until page loads
            waitMore.Until(d => d.FindElements(By.Id("step8_uwtContainer__ctl0_tab8_1_btnAdd")).Count >0);

            int cnt = 0;
            // Enumerating a null itm08 would throw; btnStart_Click only calls this method after
            // checking that it is not null.
            foreach (ependyseisStep08Attachment attachment in m_pre.Step08.itm08)
            {
                cnt = driver.FindElement(By.Id("step8_uwtContainer__ctl0_tab8_1_tablePanel")).FindElements(By.TagName("tr")).Count;

                // One less than the row count, floored at zero. Example: with 3 tr elements the
                // new row's controls are addressed as ctrl2, and with 0 or 1 rows the index is 0.
                cnt = cnt - 1;
                if(cnt == -1)
                {
                    cnt = 0;
                }
                //Click On ΠΡΟΣΘΗΚΗ ΣΥΝΗΜΜΕΝΟΥ ΕΓΓΡΑΦΟΥ
                mAction = clickElement("#step8_uwtContainer__ctl0_tab8_1_btnAdd");
                js.ExecuteScript(mAction);

                mDelay(m_pre.mSpeed);


                // Every row reads the ctrl0-named properties of its own attachment object; only
                // the element ids change with cnt.
                mAction = setValueOfElement("#step8_uwtContainer__ctl0_tab8_1_myListView_ctrl"+cnt+"_cmbADS_DocumentCode", attachment.step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_cmbADS_DocumentCode);
                js.ExecuteScript(mAction);

                mAction = setValueOfElement("#step8_uwtContainer__ctl0_tab8_1_myListView_ctrl" + cnt + "_txtADS_Description", attachment.step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_txtADS_Description);
                js.ExecuteScript(mAction);

                mAction = setValueOfElement("#step8_uwtContainer__ctl0_tab8_1_myListView_ctrl" + cnt + "_txtADS_Comments", attachment.step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_txtADS_Comments);
                js.ExecuteScript(mAction);

                //Click File Fied and Enter value


                //Wait Until page loads
                waitMore.Until(d => d.FindElements(By.Id("step8_uwtContainer__ctl0_tab8_1_myListView_ctrl"+cnt+"_fileUpload")).Count > 0);

                // The wait above gives the new row up to 180 seconds to render its file field.
                // SendKeys on a file input chooses the file to upload, so the text must be a full
                // path to a file on this machine.
                IWebElement fuElement = driver.FindElement(By.Id("step8_uwtContainer__ctl0_tab8_1_myListView_ctrl"+cnt+"_fileUpload"));
                fuElement.SendKeys(attachment.step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_fileUpload);



                // Insert commits the row; the next pass counts the rows again, so it addresses the
                // row it adds next.
                mAction = clickElement("#step8_uwtContainer__ctl0_tab8_1_myListView_ctrl"+cnt+"_ibtnInsert");
                js.ExecuteScript(mAction);

            }
        }

        /// <summary>
        /// Opens tab td1 of the attachments section, edits its first row, sets five select values
        /// and saves, following the same pattern as FillStep03Itm03.
        /// </summary>
        private void FillStep08b(ependyseisAA411B m_pre)
        {
            mDelay(m_pre.mSpeed);

            var mAction = "";

            //Click on Πηγές Πληροφόρησης
            mAction = clickElement("#step8_uwtContainertd1");
            js.ExecuteScript(mAction);

            //Click on first button - 
            mAction = clickElement("#dataTable tbody button");
            js.ExecuteScript(mAction);

            //Wait !!! 
            waitMore.Until(d => d.FindElement(By.TagName("select")));

            //=========================================            
            //editTable

            ///<summary>  Επισύναψη Έντυπου </summary>
            mAction = setValueOfElement("#editTable .IntVal1 select", m_pre.Step08.itm08b.itm08bIntVal1);
            js.ExecuteScript(mAction);

            ///<summary>  Επισύναψη Επιστημονικής Μελέτης Με ΚΠΦ  </summary>
            mAction = setValueOfElement("#editTable .IntVal2 select", m_pre.Step08.itm08b.itm08bIntVal2);
            js.ExecuteScript(mAction);

            ///<summary>  Επισύναψη Τεχνικής Μελέτης </summary>
            mAction = setValueOfElement("#editTable .IntVal3 select", m_pre.Step08.itm08b.itm08bIntVal3);
            js.ExecuteScript(mAction);

            ///<summary>  Επισύναψη Καρτογραφικού Υλικού (Shap File) </summary>
            mAction = setValueOfElement("#editTable .IntVal4 select", m_pre.Step08.itm08b.itm08bIntVal4);
            js.ExecuteScript(mAction);

            ///<summary>  Επισύναψη Άλλου Εγγράφου </summary>
            mAction = setValueOfElement("#editTable .IntVal5 select", m_pre.Step08.itm08b.itm08bIntVal5);
            js.ExecuteScript(mAction);

            // Gives the page mSpeed milliseconds after the last select is set before the update
            // button is clicked.
            mDelay(m_pre.mSpeed);

            //Click on update button
            mAction = clickElement("#editTable .update-button button");
            js.ExecuteScript(mAction);
        }

        /// <summary>
        /// Replaces the title set in the designer with one that carries Application.ProductVersion,
        /// which is read from the assembly's version attributes.
        /// </summary>
        private void frmMain_Load_1(object sender, EventArgs e)
        {
            this.Text = string.Format("Ependyseis AA.4.1.1_B - v.{0}", Application.ProductVersion);
        }
    }
}
