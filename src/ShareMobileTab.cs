/*
 * Hosts a set of mobile-export add-ons as one tab. An engine object (m_ExportMobileTab) reports
 * each add-on's title, description, enabled flag, size estimate and UI assembly path, and that
 * assembly is loaded by reflection. Each accepted add-on's control goes into m_OptionsList, and at
 * the same step an entry is added to the ExportMobileTabList resource that the list box shows, so
 * the two stay index-aligned. A short dispatcher timer defers engine start-up until after Loaded
 * and then refreshes every add-on once. The public Set calls feed in duration, aspect ratio, block
 * flags and culture; the save-related Get calls and CheckBeforeStartSave forward to the selected
 * add-on through methods looked up by name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.Win32;

//For Exporting to Mobile Phones
using System.Runtime.InteropServices;
using System.Reflection;
using AddonManagerLib;
using System.Globalization;
using Toolbox;

namespace ExportMobileTabDll
{
    public partial class ShareMobileTab : AddonUserControl
    {
        /// <summary>
        /// Engine object created in the constructor; its add-on queries are only made from
        /// InitEngine onward.
        /// </summary>
        private MVExportMobileTab m_ExportMobileTab;
        ExportMobileTabList m_ExportMobileTabList;
        /// <summary>
        /// Index i here, in m_ExportMobileTabList and in the list box refer to the same add-on
        /// because InitEngine appends to both together. Stays null until InitEngine runs, which the
        /// Update methods and the save getters check for.
        /// </summary>
        private System.Collections.ArrayList m_OptionsList = null;
        private System.Collections.ArrayList m_arAddonsIndex = new ArrayList();
        /// <summary>
        /// Ticks twice per Loaded: first to initialise, then to refresh (see UpdateTimer).
        /// </summary>
        System.Windows.Threading.DispatcherTimer m_timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Each save getter overwrites this from listboxExportMobile.SelectedIndex before using it.
        /// </summary>
        int m_nSelectedOption = 0;
        /// <summary>
        /// Stored by SetTotalTalmedorInfo and pushed to every add-on only when UpdateEstSize runs.
        /// </summary>
        float m_fTotalTalmedorDur = 0.0f;
        /// <summary>
        /// Stays -1 until SetTalmedorAspectInfo supplies a value; it is forwarded to add-ons
        /// unchanged.
        /// </summary>
        int m_nAspectRatioType = -1;
        /// <summary>
        /// Flags from SetBlockFeatureList, read once in InitEngine, so they must be set before the
        /// first timer tick to filter anything.
        /// </summary>
        uint m_uBlockList = 0;

        /// <summary>
        /// Chooses which branch of UpdateTimer runs.
        /// </summary>
        bool m_bOptionsLoaded = false;
        private NumberFormatInfo m_NumberFormatInfo;
        /// <summary>
        /// Filled by CheckCuda in InitEngine. Zero collapses CudaPanel; non-zero hides it but keeps
        /// its layout space.
        /// </summary>
        private uint m_uCuda = 0;
        /// <summary>
        /// Passed to each add-on's SetOldApp during InitEngine; only SetLongestTalmedorInfo clears
        /// it.
        /// </summary>
        bool _bOldApp = true;
        public ShareMobileTab()
        {
            this.InitializeComponent();
            m_ExportMobileTab = new MVExportMobileTabClass();
            // m_uCuda is still zero here, so CudaPanel starts collapsed.
            HideCudaControls();
        }
        private void ShareMobileTab_Loaded(object sender, RoutedEventArgs e)
        {
            m_timer.Tick += new EventHandler(UpdateTimer);
            // 10 ms, so InitEngine runs just after the control has loaded rather than inside the
            // Loaded handler.
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            m_timer.Start();
        }
        /// <summary>
        /// The first tick runs InitEngine and restarts the timer, so the second tick refreshes
        /// add-on controls that now exist. The second tick leaves the timer stopped, so the refresh
        /// happens once.
        /// </summary>
        void UpdateTimer(object sender, EventArgs e)
        {
            m_timer.Stop();
            if (m_bOptionsLoaded == false)
            {
                InitEngine();
                m_bOptionsLoaded = true;
                m_timer.Start();
            }
            else
            {
                this.Cursor = Cursors.Wait;
                    
                UpdateOptionUIs();
                UpdateEstSize();
                UpdateAspectRatioMessage();
                this.Cursor = Cursors.Arrow;
            }
        }        
        /// <summary>
        /// Walks engine add-on indices in order. It skips blocked titles, loads each UI assembly
        /// and instantiates its first type exposing IsMobileAddon. It then hands that instance
        /// culture and old-app state and appends it to both lists. Finally it picks the starting
        /// selection.
        /// </summary>
        private void InitEngine()
        {
            m_NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            // Used by GetSpaceAmtStr for the MB figure, so free-space text depends on this having
            // run.
            m_NumberFormatInfo.NumberDecimalDigits = 2;

            m_ExportMobileTab.Init();
            // Passes the UI culture's three-letter Windows name, for example "ENU".
            m_ExportMobileTab.SetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterWindowsLanguageName);

            // update cuda info
            m_ExportMobileTab.CheckCuda(out m_uCuda);

            HideCudaControls();
            m_OptionsList = new System.Collections.ArrayList();

            uint nAddonCnt = 0;
            m_ExportMobileTab.GetAddonCount(out nAddonCnt);

            // Entries are added to the resource instance itself, so anything using that resource
            // sees them through ObservableCollection notifications.
            m_ExportMobileTabList = (ExportMobileTabList)this.Resources["ExportMobileTabList"];

            uint index;
            //Find the default tab to show
            int nDefaultTabOption = 0;
            for (index = 0; index < nAddonCnt; ++index)
            {

                string sFormat = "";
                string sDescrp = "";
                string sUIPath = "";
                bool bAddonEnabled = false;

                float fEstTalmedorSize = 0.0f;

                m_ExportMobileTab.GetAddonTitleAt(index, out sFormat);

                // Bit 32 drops a "3GP" title, 64 drops "MP4" and 128 drops "WMV", by exact,
                // case-sensitive match. A skipped add-on gets no entry in either list, so list
                // indices can differ from engine indices.
                if (m_uBlockList != 0)
                {
                    if (((m_uBlockList & 32u) != 0) && (sFormat.Equals("3GP")))
                    {
                        continue;
                    }
                    if (((m_uBlockList & 64u) != 0) && (sFormat.Equals("MP4")))
                    {
                        continue;
                    }
                    if (((m_uBlockList & 128u) != 0) && (sFormat.Equals("WMV")))
                    {
                        continue;
                    }
                }

                m_ExportMobileTab.GetAddonDescriptAt(index, out sDescrp);
                m_ExportMobileTab.IsAddonEnabled(index, out bAddonEnabled);
                if (bAddonEnabled == false)
                {
                    nDefaultTabOption++;
                }
                m_ExportMobileTab.GetTalmedorEstSize(index, out fEstTalmedorSize);
               
                m_ExportMobileTab.GetAddonUIPathAt(index, out sUIPath);

                Assembly assembly;

                // Nothing here catches a load failure, so an unloadable path throws out of
                // InitEngine and stops the remaining add-ons.
                assembly = Assembly.LoadFrom(sUIPath);
                Type[] exportTypes = assembly.GetExportedTypes();
                // Only the first type exposing IsMobileAddon is used. If no type matches, the
                // add-on adds nothing.
                for (int k = 0; k < exportTypes.Length; k++)
                {
                    MethodInfo method = exportTypes[k].GetMethod("IsMobileAddon");
                    if (method != null)
                    {
                        // Creates the type by its full name through its public parameterless
                        // constructor.
                        object obj = assembly.CreateInstance(exportTypes[k].ToString());

                        MethodInfo setResourcesCultureMethod = exportTypes[k].GetMethod("SetResourcesCulture");
                        if (setResourcesCultureMethod != null)
                        {
                            object[] cultureValues = new object[] { ExportMobileTabDll.Properties.Resources.Culture };
                            // Hands over this assembly's static resource culture, as set by
                            // SetResourcesCulture, so the add-on's strings follow it.
                            setResourcesCultureMethod.Invoke(obj, cultureValues);
                        }

                        MethodInfo setOldAppMethod = exportTypes[k].GetMethod("SetOldApp");
                        if (setOldAppMethod != null)
                        {
                            // _bOldApp stays true unless SetLongestTalmedorInfo was called before
                            // this pass.
                            object[] values = new object[] { _bOldApp };
                            setOldAppMethod.Invoke(obj, values);
                        }

                        m_OptionsList.Add(obj);

                        // The instance must derive from AddonUserControl, or this cast throws.
                        AddonUserControl UIObj = (AddonUserControl)obj;
                        // Any settings change in any add-on recomputes all size estimates through
                        // usrCtrl_SettingsUpdated.
                        UIObj.SettingsUpdated += new EventHandler(usrCtrl_SettingsUpdated);


                        // Bytes to MiB. For example, 5,242,880 becomes "5.00"; a fresh
                        // NumberFormatInfo is culture-invariant, so the separator is always '.'.
                        double fTalmedorSize = (fEstTalmedorSize / (1024.0f * 1024.0f));
                        NumberFormatInfo numInfo = new NumberFormatInfo();
                        numInfo.NumberDecimalDigits = 2;
                        string sTalmedorSize = fTalmedorSize.ToString("f", numInfo);

                        m_ExportMobileTabList.Add(new ExportMobileTab(sFormat, sDescrp, sTalmedorSize, bAddonEnabled, UIObj));

                        m_arAddonsIndex.Add(index);
                        break;
                    }
                }
            }

            // With no accepted add-on nothing is selected, leaving SelectedIndex at -1, which the
            // save getters report as no selection.
            if (listboxExportMobile.Items.Count > 0)
            {
                listboxExportMobile.SelectedIndex = nDefaultTabOption;
                m_nSelectedOption = listboxExportMobile.SelectedIndex;
            }
        }
        private void ShowCudaControls()
        {
            if (m_uCuda == 0)
            {
                CudaPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                CudaPanel.Visibility = Visibility.Visible;
                ChkCuda.IsChecked = true;
                ChkCuda.IsEnabled = true;
                txtCuda.Text = ExportMobileTabDll.Properties.Resources.ShareTabCudaLabel;
            }
        }

        /// <summary>
        /// Called from the constructor and again after CheckCuda, so the panel's state follows
        /// m_uCuda once the engine is up.
        /// </summary>
        private void HideCudaControls()
        {
            if (m_uCuda == 0)
            {
                CudaPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                CudaPanel.Visibility = Visibility.Hidden;
            }
        }

        private void btnImgLogo_Click(object sender, RoutedEventArgs e)
        {

            // Opens a fixed link. UseShellExecute lets the shell pick the default handler for a
            // target that is not an executable.
            Process Explorer = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "http://vendor.example/campaign/1919";
            startInfo.UseShellExecute = true;
            startInfo.Verb = "open";
            startInfo.CreateNoWindow = false;
            Explorer.StartInfo = startInfo;
            Explorer.Start();
        }

        #region Settings Updated
        /// <summary>
        /// Raised by any add-on control; refreshes every entry's size, not only the sender's.
        /// </summary>
        void usrCtrl_SettingsUpdated(object sender, EventArgs e)
        {
            UpdateEstSize();
        }
        #endregion Settings Updated

        #region DisableOptions
        private void UpdateDisableOptions()
        {
            for (int i = 0; i < listboxExportMobile.Items.Count; i++)
            {
                ExportMobileTab tabItem = (ExportMobileTab)listboxExportMobile.Items[i];
                if (tabItem.Enable == false)
                {
                    ListBoxItem lvi = (ListBoxItem)listboxExportMobile.ItemContainerGenerator.ContainerFromIndex(i);
                    lvi.IsEnabled = false;
                }
            }
        }
        #endregion DisableOptions

        #region UpdateOptionUI
        /// <summary>
        /// Calls each add-on's InitSettings in list order; does nothing before InitEngine has
        /// created the list.
        /// </summary>
        private void UpdateOptionUIs()
        {
            if (m_OptionsList != null)
            {
                int nCnt = m_OptionsList.Count;

                for (int i = 0; i < nCnt; i++)
                {
                    UpdateOptionUI(i);
                }
            }
        }
        private void UpdateOptionUI(int i)
        {
            object obj = m_OptionsList[i];
            Type type = obj.GetType();
            // GetMethod by name throws AmbiguousMatchException if InitSettings is overloaded; an
            // add-on without it is skipped.
            System.Reflection.MethodInfo method = type.GetMethod("InitSettings");
            if (method != null)
            {
                method.Invoke(obj, null);
            }
        }
        #endregion UpdateOptionUI

        #region UpdateEstSize
        /// <summary>
        /// For each add-on, pushes the current total duration, reads back its estimate in bytes,
        /// converts it to MiB and writes the text into the entry at the same index.
        /// </summary>
        private void UpdateEstSize()
        {
            if (m_OptionsList != null)
            {
                int nCnt = m_OptionsList.Count;
                for (int i = 0; i < nCnt; i++)
                {
                    //Update the total talmedor duration
                    object objAddon = m_OptionsList[i];
                    Type addonType = objAddon.GetType();

                    // The duration is set before the estimate is read below, so the estimate is
                    // taken after the add-on has the current duration.
                    System.Reflection.MethodInfo setTotalTalmedorDurMethod = addonType.GetMethod("SetTotalTalmedorDuration");
                    if (setTotalTalmedorDurMethod != null)
                    {
                        object[] param = new object[] { m_fTotalTalmedorDur };
                        setTotalTalmedorDurMethod.Invoke(objAddon, param);
                    }
                    //Update the estimate talmedor size
                    System.Reflection.MethodInfo getEstimateTalmedorSizeMethod = addonType.GetMethod("GetEstimateTalmedorSize");
                    if (getEstimateTalmedorSizeMethod != null)
                    {
                        object objEstSize = getEstimateTalmedorSizeMethod.Invoke(objAddon, null);
                        double fSize = Convert.ToDouble(objEstSize);

                        fSize = fSize / (1024.0 * 1024.0);
                        NumberFormatInfo numInfo = new NumberFormatInfo();
                        numInfo.NumberDecimalDigits = 2;
                        string sOutTalmedorSpace = fSize.ToString("f", numInfo);
                        // The TalmedorSize setter raises PropertyChanged, so a bound size display
                        // updates.
                        m_ExportMobileTabList[i].TalmedorSize = sOutTalmedorSpace;
                    }
                }
            }
        }
        #endregion UpdateEstSize

        #region Aspect Ratio Change
        /// <summary>
        /// Pushes m_nAspectRatioType to every add-on that exposes SetTalmedorAspectInfo; the value
        /// is -1 if it was never set.
        /// </summary>
        private void UpdateAspectRatioMessage()
        {
            if (m_OptionsList != null)
            {
                int nCnt = m_OptionsList.Count;
                for (int i = 0; i < nCnt; i++)
                {
                    object objAddon = m_OptionsList[i];
                    Type addonType = objAddon.GetType();

                    System.Reflection.MethodInfo setTalmedorAspectInfoMethod = addonType.GetMethod("SetTalmedorAspectInfo");
                    if (setTalmedorAspectInfoMethod != null)
                    {
                        // The int is boxed into a one-slot argument array for the reflective call.
                        object[] param = new object[1];
                        param[0] = m_nAspectRatioType;
                        setTalmedorAspectInfoMethod.Invoke(objAddon, param);
                    }

                }
            }
        }
        #endregion Aspect Ratio Change

        //[Browse] Button handler
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Uses the WinForms folder dialog from WPF; the current path is preselected only if it
            // exists.
            System.Windows.Forms.FolderBrowserDialog fldDlg = new System.Windows.Forms.FolderBrowserDialog();
            fldDlg.ShowNewFolderButton = true;
            fldDlg.Description = ExportMobileTabDll.Properties.Resources.ExportMobileTabDllDestFolderInvalidMsg;
            if (Directory.Exists(this.txtOutputPath.Text))
            {
                fldDlg.SelectedPath = this.txtOutputPath.Text;
            }
            // A chosen folder replaces the text only if the engine reports it usable; otherwise
            // the old path stays.
            if (fldDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                bool bUsable;
                m_ExportMobileTab.CheckFolderUsable(fldDlg.SelectedPath, out bUsable);
                if (bUsable)
                {
                    this.txtOutputPath.Text = fldDlg.SelectedPath;
                }
                else
                {
                    // The error is shown, owned by the parent Dialog, only when such a parent is
                    // found; with none, nothing is shown.
                    Dialog dlg = VisualTreeWalker.FindVisualParent<Dialog>(this);
                    if (dlg != null)
                        MessageBox.Show(dlg , ExportMobileTabDll.Properties.Resources.ExportMobileFolderAccessDeniedMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                }
            }
        }

        /// <summary>
        /// Does nothing until InitEngine has accepted at least one add-on, or while the text is not
        /// an existing folder, so partial typing never queries the disk.
        /// </summary>
        private void txtOutputPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((m_OptionsList != null) && (m_OptionsList.Count > 0))
            {
                string sFolder = txtOutputPath.Text;
                if (Directory.Exists(sFolder))
                {
                    UpdateFreeDiscSpace();
                }
            }
        }

        /// <summary>
        /// CharSet.Auto binds the Unicode entry point on Windows NT-based systems.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetDiskFreeSpaceEx", CharSet = CharSet.Auto)]
        static extern int GetDiskFreeSpaceEx(
                       string lpDirectoryName, // directory name
          out ulong lpFreeBytesAvailable,      // bytes available to caller
          out ulong lpTotalNumberOfBytes,      // bytes on disk
          out ulong lpTotalNumberOfFreeBytes   // free bytes on disk
        );
        // Update the free disc space area.
        private void UpdateFreeDiscSpace()
        {
            // Queries the volume root; for example "D:\\Exports\\Mobile" gives "D:\\".
            string sPath = System.IO.Path.GetPathRoot(txtOutputPath.Text);
            ulong nFreeBytesAvailable;
            ulong nTotalNumberOfBytes;
            ulong nTotalNumberOfFreeBytes;

            GetDiskFreeSpaceEx( sPath, out nFreeBytesAvailable, out nTotalNumberOfBytes, out nTotalNumberOfFreeBytes );

            // Shows the bytes available to the calling user, which can be less than the volume's
            // total free bytes.
            this.tbkAvailableSpace.Text = ExportMobileTabDll.Properties.Resources.ExportMobileTabDllTotalSpaceText
              + GetSpaceAmtStr(nFreeBytesAvailable);
        }

        //Convert size to GB, MB
        private string GetSpaceAmtStr(ulong nMediaCapacity)
        {
            // 5,368,709,120 bytes gives 5.0 followed by the GB text, with one decimal place.
            if (nMediaCapacity >= 1024 * 1024 * 1024) //GB
            {  
                double fVal = nMediaCapacity / ((double)1024 * 1024 * 1024);
                string sOut = string.Format("{0:0.0}", fVal);
                sOut = sOut + ExportMobileTabDll.Properties.Resources.ExportMobileTabDllTotalTextGB;
                return sOut;
            }
            else if (nMediaCapacity >= 1024 * 1024) //MB
            {
                // Whole MiB, truncated. For example, 734,003,200 bytes gives "700" followed by the
                // MB text.
                int iValMB = Convert.ToInt32(nMediaCapacity / (1024 * 1024));
                string sOut = iValMB.ToString(m_NumberFormatInfo);                
                sOut = sOut + ExportMobileTabDll.Properties.Resources.ExportMobileTabDllTotalTextMB;
                return sOut;
            }
            else
            {
                // Anything under 1 MiB is shown as zero.
                return "0 " + ExportMobileTabDll.Properties.Resources.ExportMobileTabDllTotalTextMB;
            }
        }

        /// <summary>
        /// Resources.Culture is static for this assembly; add-ons receive it only during
        /// InitEngine, so it must be called before the first timer tick to reach them.
        /// </summary>
        public void SetResourcesCulture( CultureInfo ci )
        {
            ExportMobileTabDll.Properties.Resources.Culture = ci;
        }

        //Interface Functions

        public void IsTabClass()
        {

        }

        /// <summary>
        /// Forwarded to the engine through its IMVExportMobileTab interface.
        /// </summary>
        public void GetAddonFlag( out uint lFlag)
        {
            ((IMVExportMobileTab)m_ExportMobileTab).GetAddonFlag(out lFlag);
        }

        /// <summary>
        /// fDur is not used. Clearing _bOldApp affects add-ons only if this happens before
        /// InitEngine.
        /// </summary>
        public void SetLongestTalmedorInfo(float fDur)
        {
           _bOldApp = false;
        }

        /// <summary>
        /// Must be called before the first timer tick; later calls change nothing already loaded.
        /// </summary>
        public void SetBlockFeatureList(uint uBlock)
        {
            m_uBlockList = uBlock;
        }

        /// <summary>
        /// Only the duration is kept; the count and names are ignored. Add-ons see it at the next
        /// UpdateEstSize, from a settings change or from SetTalmedorAspectInfo.
        /// </summary>
        public void SetTotalTalmedorInfo(float fDur, int nTalmedorCount, ArrayList sFirstMvName) 
        {
            //Update the total duration
            m_fTotalTalmedorDur = fDur;
        }

        public void SetTalmedorAspectInfo(int nARInfo)
        {
            // Unlike SetTotalTalmedorInfo, this pushes the value at once and then recomputes all
            // sizes.
            m_nAspectRatioType = nARInfo;
            UpdateAspectRatioMessage();
            UpdateEstSize();
        }

        //The caller calls this function interface before trying to get settings info of the addon
        public bool CheckBeforeStartSave()
        {
            // Checks run in order: a selection exists, add-ons are loaded, the index is in range,
            // the format is enabled, the output folder exists or can be created, then the add-on's
            // own check. Any failure shows a message and returns false.
            m_nSelectedOption = listboxExportMobile.SelectedIndex;
            if (m_nSelectedOption < 0)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptSelMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle );
                return false;
            }
            if (m_OptionsList == null)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle );
                return false;
            }

            int nCnt = m_OptionsList.Count;
            if (m_nSelectedOption >= nCnt)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllSaveOptSelInvalidMsg , ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle );                
                return false;
            }
            object selObj = m_OptionsList[m_nSelectedOption];

            // Check if MOV format is disabled and selected.
            ExportMobileTab objExpFormat = (ExportMobileTab)listboxExportMobile.SelectedItem;
            if (!objExpFormat.Enable)
            {
                // A disabled entry with any other title passes this check.
                if ((objExpFormat.Format == "MOV") || (objExpFormat.Format == "3GP") || (objExpFormat.Format == "MP4"))
                {
                    MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabMOVNotSupportedMessage , ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle );
                    return false;
                }
            }

            //Create the directory before starting to save if it does not exist.
            if (!Directory.Exists(this.txtOutputPath.Text))
            {
                try
                {
                    // CreateDirectory also creates missing parent folders.
                    Directory.CreateDirectory(this.txtOutputPath.Text);
                }
                catch (System.SystemException)
                {
                    MessageBox.Show("Failed to create directory", ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                    return false;
                }
            }

            Type type = selObj.GetType();
            MethodInfo method = type.GetMethod("CheckBeforeStartSave");
            if (method != null)
            {
                //No output
                method.Invoke(selObj, null);           
                return true;
            }

            // False when the selected add-on has no CheckBeforeStartSave.
            return false;
        }

        public void GetSaveSettingsFile(out string sPath)
        {
            // Same three selection checks as CheckBeforeStartSave; each failure shows a message
            // and sets sPath to "".
            m_nSelectedOption = listboxExportMobile.SelectedIndex;
            if (m_nSelectedOption < 0)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptSelMsg , ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle );
                sPath = "";
                return;
            }
            if (m_OptionsList == null)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sPath = "";
                return;
            }

            int nCnt = m_OptionsList.Count;
            if (m_nSelectedOption >= nCnt)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllSaveOptSelInvalidMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sPath = "";
                return;
            }
            object selObj = m_OptionsList[m_nSelectedOption];
            Type type = selObj.GetType();
            MethodInfo method = type.GetMethod("GetSaveSettingsFile");
            if (method != null)
            {
                // Single slot for the add-on's out parameter. Invoke writes the out value back
                // into values[0], and ToString then throws if that value is null.
                object[] values = new object[1];
                method.Invoke(selObj, values);
                sPath = values[0].ToString();
                return;
            }
            sPath = "";
        }

        public void GetSaveExtension(out string sExtension)
        {
            // Same selection checks as the other getters; this add-on method returns its result
            // instead of using an out parameter.
            m_nSelectedOption = listboxExportMobile.SelectedIndex;
            if (m_nSelectedOption < 0)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptSelMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sExtension = "";
                return;
            }
            if (m_OptionsList == null)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sExtension = "";
                return;
            }

            int nCnt = m_OptionsList.Count;
            if (m_nSelectedOption >= nCnt)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllSaveOptSelInvalidMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sExtension = "";
                return;
            }
            object selObj = m_OptionsList[m_nSelectedOption];
            Type type = selObj.GetType();
            MethodInfo method = type.GetMethod("GetSaveExtension");
            if (method != null)
            {                
                object sOut = method.Invoke(selObj, null);
                // Throws if the add-on returns null.
                sExtension = sOut.ToString();
                return;
            }
            sExtension = "";
        }

        //An identifier for which encoder to use when calling ITalmedorCreate::CreateMovieFromProject
        public void GetWriterCLSID(out string sWriterCLSID)
        {           
            // Same selection checks; the selected add-on's return value is passed through as text.
            m_nSelectedOption = listboxExportMobile.SelectedIndex;
            if (m_nSelectedOption < 0)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptSelMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sWriterCLSID = "";
                return;
            }
            if (m_OptionsList == null)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllNoSaveOptMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sWriterCLSID = "";
                return;
            }

            int nCnt = m_OptionsList.Count;
            if (m_nSelectedOption >= nCnt)
            {
                MessageBox.Show(ExportMobileTabDll.Properties.Resources.ExportMobileTabDllSaveOptSelInvalidMsg, ExportMobileTabDll.Properties.Resources.ExportMobileErrorMsgboxCommonTitle);
                sWriterCLSID = "";
                return;
            }
            object selObj = m_OptionsList[m_nSelectedOption];
            Type type = selObj.GetType();
            MethodInfo method = type.GetMethod("GetWriterCLSID");
            if (method != null)
            {                
                object sOut = method.Invoke(selObj, null);
                sWriterCLSID = sOut.ToString();
                return;
            }
            sWriterCLSID = "";
        }

        public void SetSaveFolder(string sSaveFolder)
        {
            // Setting Text raises TextChanged, which refreshes the space only once add-ons are
            // loaded and the folder exists. The direct call below refreshes it in every case.
            this.txtOutputPath.Text = sSaveFolder;
            UpdateFreeDiscSpace();
        }
        public void GetSaveFolder(out string sSaveFolder, out bool bAchive)
        {
            sSaveFolder = this.txtOutputPath.Text;
            // Always reports true.
            bAchive = true;
        }






        #region "-- Usage chart related --"


        /// <summary>
        /// Fixed key that names this tab's usage limit.
        /// </summary>
        public string GetFeatureLimitName()
        {
            return "MobileAddOnLimit";
        }

        #endregion
    }

    //The save options combobox shows the corresponding UI.
    //We need to create the Observable collection with the right objects to support this behaviour.
    public class ExportMobileTab : INotifyPropertyChanged
    {
        /// <summary>
        /// Only TalmedorSize raises PropertyChanged when changed; the other values are meant to be
        /// set once at construction.
        /// </summary>
        string _format, _formatDescrp, _talmedorSize;
        bool _bEnable;
        System.Windows.Controls.UserControl _formatSettings;

        public event PropertyChangedEventHandler PropertyChanged;

        public String Format
        {
            get { return _format; }
            set
            {
                _format = value;
            }
        }

        public string FormatDescrp
        {
            get { return _formatDescrp; }
            set
            {
                _formatDescrp = value;
            }
        }

        public String TalmedorSize
        {
            get { return _talmedorSize; }
            set
            {
                _talmedorSize = value;
                OnPropertyChanged( "TalmedorSize" );
            }
        }

        public bool Enable
        {
            get { return _bEnable; }
            set
            {
                _bEnable = value;
            }
        }

        public System.Windows.Controls.UserControl FormatSettings
        {
            get { return _formatSettings; }
            set
            {
                _formatSettings = value;
            }
        }

        /// <summary>
        /// This overload leaves FormatSettings null.
        /// </summary>
        public ExportMobileTab (string format, string descrp, string size, bool bEnable)
        {
            Format = format;
            FormatDescrp = descrp;
            TalmedorSize = size;
            Enable = bEnable;
        }
        public ExportMobileTab (string format, string descrp, string size, bool bEnable, System.Windows.Controls.UserControl usrCtrl)
        {
            Format = format;
            FormatDescrp = descrp;
            TalmedorSize = size;
            Enable = bEnable;
            FormatSettings = usrCtrl;
        }
        /// <summary>
        /// Copying the delegate to a local first avoids a null call if the last handler
        /// unsubscribes between the check and the call.
        /// </summary>
        protected void OnPropertyChanged ( string name )
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler !=null)
            {
                handler(this, new PropertyChangedEventArgs( name ) );
            }
        }
    }
    //Create a new ObservableCollection to hold the above ExportMobileTab Class
    public class ExportMobileTabList : System.Collections.ObjectModel.ObservableCollection<ExportMobileTab>
    {
        /// <summary>
        /// ObservableCollection raises change notifications on Add, which a bound list box uses to
        /// show new entries.
        /// </summary>
        public ExportMobileTabList() : base()
        {

        }
    }
}
