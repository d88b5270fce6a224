// Stand-in for one of the host's mobile export add-ons: the settings control that the Mobile tab
// finds by IsMobileAddon and drives by reflection. Its one setting is the video bitrate.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using Toolbox;

namespace MobileAddon
{
    public class MobileAddonSettings : AddonUserControl
    {
        ComboBox m_cmbBitrate = new ComboBox();
        CultureInfo m_Culture = CultureInfo.CurrentUICulture;
        bool m_bOldApp;
        float m_fTotalTalmedorDur;
        int m_nAspectInfo = -1;

        public MobileAddonSettings()
        {
            // Video bitrates in kbit/s.
            m_cmbBitrate.Items.Add(256);
            m_cmbBitrate.Items.Add(512);
            m_cmbBitrate.Items.Add(1024);
            m_cmbBitrate.ItemStringFormat = "{0} kbit/s";
            m_cmbBitrate.SelectionChanged += (sender, e) => OnSettingsUpdated();
            Content = m_cmbBitrate;
        }

        public void IsMobileAddon()
        {
        }

        public void SetResourcesCulture(CultureInfo ci)
        {
            m_Culture = ci ?? CultureInfo.CurrentUICulture;
        }

        public void SetOldApp(bool bOldApp)
        {
            m_bOldApp = bOldApp;
        }

        public void InitSettings()
        {
            m_cmbBitrate.SelectedIndex = m_cmbBitrate.Items.Count / 2;
        }

        public void SetTotalTalmedorDuration(float fDur)
        {
            m_fTotalTalmedorDur = fDur;
        }

        /// <summary>
        /// Duration in seconds times the bitrate, in bytes.
        /// </summary>
        public double GetEstimateTalmedorSize()
        {
            return m_fTotalTalmedorDur * GetBitrate() * 1000.0 / 8;
        }

        public void SetTalmedorAspectInfo(int nARInfo)
        {
            m_nAspectInfo = nARInfo;
        }

        public void CheckBeforeStartSave()
        {
            // Nothing to check: every bitrate in the list can be saved.
        }

        public void GetSaveSettingsFile(out string sPath)
        {
            sPath = Path.Combine(Path.GetTempPath(), "MobileAddonSettings.txt");
            File.WriteAllLines(sPath, new string[]
            {
                "Bitrate=" + GetBitrate(),
                "AspectInfo=" + m_nAspectInfo,
                "OldApp=" + m_bOldApp,
                "Culture=" + m_Culture.Name
            });
        }

        public string GetSaveExtension()
        {
            return ".mp4";
        }

        /// <summary>
        /// The writer that this add-on stands for.
        /// </summary>
        public string GetWriterCLSID()
        {
            return "{6F1C3B5E-2A4D-4E8B-9C7A-1D2E3F405162}";
        }

        int GetBitrate()
        {
            return m_cmbBitrate.SelectedItem == null ? 0 : (int)m_cmbBitrate.SelectedItem;
        }
    }
}
