/*
 * Reads localized strings from an INI file through the Win32 private-profile API. IniReadValue
 * looks up a key in the requested section and falls back to the ENG section, then to an empty
 * string. GetLanguage picks the section name from the current culture's LCID. The static helpers
 * pass strings prefilled with spaces as output buffers and cut the result at NUL characters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Ini
{
    public class IniFile
    {
        /// <summary>
        /// The file used by every lookup. It is public, so changing it redirects later reads.
        /// </summary>
        public string path;

        //Use Win32 API get the INI value
        [DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "GetPrivateProfileStringW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);

        //Use Win32 API set the INI value
        [DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "WritePrivateProfileStringW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

        public IniFile(string INIPath)
        {
            //Initial INI path
            this.path = INIPath;
        }

        /// <summary>
        /// 获取INI文件中所有的节名称
        /// </summary>
        /// <returns>List</returns>
        static List<string> GetCategories(string iniFile)
        {
            // With a null section and key, the API lists every section name, each ending in NUL,
            // with an extra NUL after the last. Splitting on NUL gives the names followed by two
            // trailing pieces, which are dropped; for example, "A\0B\0\0" plus padding splits into
            // A, B, "" and the padding, leaving A and B. A list longer than 64K characters is
            // truncated by the API.
            int MAX_BUFFER = 64 * 1024;
            string sectionsStrs = new String(' ', MAX_BUFFER); //Creat a string buffer
            GetPrivateProfileString(null, null, null, sectionsStrs, MAX_BUFFER, iniFile); //读[section]取出来的是字符串，可能读取到最后，最后会读到两个空，这样它就读不到[]里的字符串了。所以读的时候以'\0'读取。
            List<string> sectionsVec = new List<string>(sectionsStrs.Split('\0'));
            sectionsVec.RemoveRange(sectionsVec.Count - 2, 2);//delete list member:"" and ""
            return sectionsVec;
        }


        /// <summary>
        /// 获取指定节中所有的键名称
        /// </summary>
        /// <returns>List</returns>
        static List<string> GetKeys(string iniFile, string category)
        {
            // Same pattern as GetCategories, but the section is given and the key is null, so the
            // API lists that section's key names in a 32K-character buffer.
            int MAX_BUFFER = 32 * 1024;
            string keyStrs = new String(' ', MAX_BUFFER); //Creat a string buffer
            GetPrivateProfileString(category, null, null, keyStrs, MAX_BUFFER, iniFile); //读[section]取出来的是字符串，可能读取到最后，最后会读到两个空，这样它就读不到[]里的字符串了。所以读的时候以'\0'读取。
            List<string> keysVec = new List<string>(keyStrs.Split('\0'));
            keysVec.RemoveRange(keysVec.Count - 2, 2);//delete list member:"" and ""
            return keysVec;
        }

        /// <param name="iniFile">Ini文件名称</param>
        /// <param name="category">Ini文件的阶段名称</param>
        /// <param name="key">阶段里面的终止变量名称</param>
        /// <param name="defaultValue">终止变量的默认值</param>
        static string GetIniFileString(string iniFile, string category, string key, string defaultValue)
        {
            // Cut at the first NUL to drop the leftover padding. Values longer than the
            // 1024-character buffer come back truncated, and a missing key returns defaultValue.
            int MAX_BUFFER = 1 * 1024;
            string valueStrs = new String(' ', MAX_BUFFER); //Creat a string buffer
            GetPrivateProfileString(category, key, defaultValue, valueStrs, MAX_BUFFER, iniFile);
            return valueStrs.Split('\0')[0];
        }

        /// <summary>  
        /// 读ini文件   
        /// </summary>  
        public string IniReadValue(string SectionName, string Key)
        {
            // Two reads per call: the ENG text is read first and used as the default for the
            // requested section. A key absent from GER therefore still shows English, and a key
            // absent from both sections gives "". When SectionName is ENG, the same value is read
            // twice.
            string strDefaultValue = IniFile.GetIniFileString(path, "ENG", Key, "");
            return IniFile.GetIniFileString(path, SectionName, Key, strDefaultValue);
        }

        /// <summary>
        /// Maps exact LCIDs to the three-letter section names in the INI file; any culture not
        /// listed, including regional variants of listed languages, gets ENG. It uses
        /// CurrentCulture, the formatting culture, not CurrentUICulture.
        /// </summary>
        public string GetLanguage()
        {
            int LCID;
            LCID = System.Globalization.CultureInfo.CurrentCulture.LCID;

            switch (LCID)
            {
                // zh-TW (1028)
                case 1028:
                    return "CHT";

                // cs-CZ (1029)
                case 1029:
                    return "CZE";
 
                // zh-CN (2052)
                case 2052:
                    return "CHS";

                // da-DK (1030)
                case 1030:
                    return "DAN";

                // nl-NL (1043)
                case 1043:
                    return "DUT";
 
                // en-US (1033)
                case 1033:
                    return "ENG";

                // fi-FI (1035)
                case 1035:
                    return "FIN";

                // fr-FR (1036)
                case 1036:
                    return "FRN";

                // de-DE (1031)
                case 1031:
                    return "GER";

                // el-GR (1032)
                case 1032:
                    return "GRK";

                // hu-HU (1038)
                case 1038:
                    return "HUN";

                // nb-NO (1044)
                case 1044:
                    return "NOR";

                // pl-PL (1045)
                case 1045:
                    return "POL";

                // pt-PT (2070)
                case 2070:    
                    return "POR";

                // ru-RU (1049)
                case 1049:
                    return "RUS";

              
                // es-ES (3082)
                case 3082:
                    return "SPA";

                // sv-SE (1053)
                case 1053:
                    return "SWE";

                // it-IT (1040)
                case 1040:
                    return "ITN";

                // tr-TR (1055)
                case 1055:
                    return "TRK";

                // pt-BR (1046)
                case 1046:    
                    return "BRZ";

                // sl-SI (1060)
                case 1060:    
                    return "SLV";

                // ja-JP (1041)
                case 1041:    
                    return "JPN";

                // ko-KR (1042)
                case 1042:    
                    return "KOR";

                // ar-SA (1025)
                case 1025:
                    return "ARA";

                // bg-BG (1026)
                case 1026:
                    return "BLG";

                // he-IL (1037)
                case 1037:
                    return "HEB";

                // ro-RO (1048)
                case 1048:
                    return "ROM";

                // hr-HR (1050)
                case 1050:
                    return "CRT";

                // sk-SK (1051)
                case 1051:
                    return "SVK";

                // th-TH (1054)
                case 1054:
                    return "THI";

                // uk-UA (1058)
                case 1058:
                    return "UKR";

                // et-EE (1061)
                case 1061:
                    return "EST";

                // lv-LV (1062)
                case 1062:
                    return "LVA";

                // lt-LT (1063)
                case 1063:
                    return "LTH";

                // vi-VN (1066)
                case 1066:
                    return "VIN";

                // sr-Latn-CS (2074)
                case 2074:
                    return "SER";

                // zh-HK (3076)
                case 3076:
                    return "CHK";


                // ENG is the same section IniReadValue falls back to, so an unlisted culture sees
                // the same text as en-US.
                default:
                    return "ENG";
            }
        }


    }

}
