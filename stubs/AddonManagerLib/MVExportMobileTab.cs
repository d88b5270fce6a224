// Stand-in for the host's COM add-on engine AddonManagerLib (in the host, an interop assembly).
// It reads the installed mobile add-ons from MobileAddons.txt in the application's base folder,
// one add-on a line: Format|Description|Enabled|EstimatedBytes|UIAssembly. Lines starting with # are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AddonManagerLib
{
    public interface IMVExportMobileTab
    {
        void GetAddonFlag(out uint lFlag);
    }

    public interface MVExportMobileTab
    {
        void Init();
        void SetLanguage(string sLanguage);
        void CheckCuda(out uint uCuda);
        void GetAddonCount(out uint nCount);
        void GetAddonTitleAt(uint index, out string sTitle);
        void GetAddonDescriptAt(uint index, out string sDescrp);
        void IsAddonEnabled(uint index, out bool bEnabled);
        void GetTalmedorEstSize(uint index, out float fSize);
        void GetAddonUIPathAt(uint index, out string sUIPath);
        void CheckFolderUsable(string sFolder, out bool bUsable);
    }

    public class MVExportMobileTabClass : MVExportMobileTab, IMVExportMobileTab
    {
        const int FORMAT = 0, DESCRIPTION = 1, ENABLED = 2, EST_BYTES = 3, UI_ASSEMBLY = 4;

        List<string[]> m_Addons = new List<string[]>();

        public void Init()
        {
            m_Addons.Clear();
            string sList = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MobileAddons.txt");
            if (File.Exists(sList))
            {
                foreach (string sLine in File.ReadAllLines(sList))
                {
                    if (!sLine.StartsWith("#"))
                    {
                        m_Addons.Add(sLine.Split('|'));
                    }
                }
            }
        }

        public void SetLanguage(string sLanguage)
        {
            // The stand-in holds one language, so there is nothing to switch.
        }

        public void CheckCuda(out uint uCuda)
        {
            // The stand-in has no GPU.
            uCuda = 0;
        }

        public void GetAddonCount(out uint nCount)
        {
            nCount = (uint)m_Addons.Count;
        }

        public void GetAddonTitleAt(uint index, out string sTitle)
        {
            sTitle = m_Addons[(int)index][FORMAT];
        }

        public void GetAddonDescriptAt(uint index, out string sDescrp)
        {
            sDescrp = m_Addons[(int)index][DESCRIPTION];
        }

        public void IsAddonEnabled(uint index, out bool bEnabled)
        {
            bEnabled = bool.Parse(m_Addons[(int)index][ENABLED]);
        }

        public void GetTalmedorEstSize(uint index, out float fSize)
        {
            fSize = float.Parse(m_Addons[(int)index][EST_BYTES], CultureInfo.InvariantCulture);
        }

        public void GetAddonUIPathAt(uint index, out string sUIPath)
        {
            sUIPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_Addons[(int)index][UI_ASSEMBLY]);
        }

        public void CheckFolderUsable(string sFolder, out bool bUsable)
        {
            try
            {
                string sProbe = Path.Combine(sFolder, Path.GetRandomFileName());
                File.Create(sProbe).Close();
                File.Delete(sProbe);
                bUsable = true;
            }
            catch (System.SystemException)
            {
                bUsable = false;
            }
        }

        /// <summary>
        /// Bit i is set when the add-on on line i is enabled.
        /// </summary>
        public void GetAddonFlag(out uint lFlag)
        {
            lFlag = 0;
            for (int i = 0; i < m_Addons.Count; i++)
            {
                bool bEnabled;
                IsAddonEnabled((uint)i, out bEnabled);
                if (bEnabled)
                {
                    lFlag |= 1u << i;
                }
            }
        }
    }
}
