// Example host: does the host program's part for the Mobile tab. It hands the tab the facts of a
// one-minute project, shows it in a dialog and, on Save, shows the save settings that the tab gives.
// Usage: ShareMobileTabHost.exe [save folder] [block mask]
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using ExportMobileTabDll;
using Toolbox;

namespace ShareMobileTabHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application app = new Application();
            ShareMobileTab tab = new ShareMobileTab();
            tab.SetResourcesCulture(CultureInfo.CurrentUICulture);
            tab.SetBlockFeatureList(args.Length > 1 ? uint.Parse(args[1]) : 0);
            tab.SetSaveFolder(args.Length > 0 ? args[0] : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            tab.SetTotalTalmedorInfo(60.0f, 1, new ArrayList());
            tab.SetLongestTalmedorInfo(60.0f);
            tab.SetTalmedorAspectInfo(0);

            Dialog dlg = new Dialog { Title = "Mobile", Width = 480, Height = 420 };
            Button btnSave = new Button { Content = "Save" };
            btnSave.Click += (sender, e) =>
            {
                if (tab.CheckBeforeStartSave())
                {
                    string sPath, sExtension, sWriterCLSID, sFolder;
                    bool bAchive;
                    uint uFlag;
                    tab.GetSaveSettingsFile(out sPath);
                    tab.GetSaveExtension(out sExtension);
                    tab.GetWriterCLSID(out sWriterCLSID);
                    tab.GetSaveFolder(out sFolder, out bAchive);
                    tab.GetAddonFlag(out uFlag);
                    MessageBox.Show(dlg, "Settings file: " + sPath + "\nExtension: " + sExtension + "\nWriter: " + sWriterCLSID
                        + "\nFolder: " + sFolder + "\nAdd-on flag: " + uFlag + "\nFeature limit: " + tab.GetFeatureLimitName());
                }
            };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(btnSave, Dock.Bottom);
            panel.Children.Add(btnSave);
            panel.Children.Add(tab);
            dlg.Content = panel;
            app.Run(dlg);
        }
    }
}
