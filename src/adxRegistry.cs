/*
 * Reads and writes the add-in's per-user settings under HKEY_CURRENT_USER. The constructor creates
 * or opens a Settings subkey under the caller's path, which FirstStart uses. It also opens the key
 * named by Consts.ADXRegistryKey writable, or creates it, for every other property. Booleans are
 * stored as DWORD 1 or 0. Integer getters return a default when a value is absent, and 0 when that
 * key is null.
 */
using System;
using System.Windows.Forms;
using IxnenexSP;
using Microsoft.Win32;

namespace ObroVik.AddIns.xlSelectSpecialCells
{
    public class adxRegistry
    {
        /// <summary>
        /// The Settings subkey under the caller's path. Only FirstStart uses it, and it is not
        /// null-checked there.
        /// </summary>
        private RegistryKey RegKey = null;
        /// <summary>
        /// Every property except FirstStart uses this key, and each checks it for null before
        /// reading or writing.
        /// </summary>
        private RegistryKey RegKeyADX = null;
        public bool FirstStart
        {
            // A missing value defaults to true, because Convert.ToInt16(true) is 1. Any nonzero
            // stored number converts to true.
            get { return Convert.ToBoolean(RegKey.GetValue("FirstStart", Convert.ToInt16(true))); }
            set { RegKey.SetValue("FirstStart", Convert.ToInt16(value), RegistryValueKind.DWord); }
        }
        public adxRegistry(string ARegistryPath) {
            // The given path and the ADX key below are created when they are missing.
            using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(ARegistryPath)) RegKey = Key.CreateSubKey("Settings");
            // The key is opened writable first and created only when opening returns null.
            RegKeyADX = Registry.CurrentUser.OpenSubKey(Consts.ADXRegistryKey, true);
            if (RegKeyADX == null) RegKeyADX = Registry.CurrentUser.CreateSubKey(Consts.ADXRegistryKey);
        }
        /// <summary>
        /// A missing value is first written as 1, so the first read returns true and also saves
        /// that default. Afterwards only a stored 1 reads true; 2, for example, reads false.
        /// </summary>
        public bool GetBoolRegistryValue(string ValueName)
        {
            if (RegKeyADX != null)
            {
                Object ValueData = RegKeyADX.GetValue(ValueName);
                if (ValueData == null) 
                    RegKeyADX.SetValue(ValueName, Convert.ToInt16(true), RegistryValueKind.DWord);
                // Convert.ToInt16 throws an OverflowException for stored numbers outside the Int16
                // range, such as 40000.
                if (Convert.ToInt16(RegKeyADX.GetValue(ValueName)) == 1) return (true);
                else return (false);
            }
            else return (false);
        }
        public bool TypesExpanded
        {
            get { return GetBoolRegistryValue("TypesExpanded"); }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("TypesExpanded", Convert.ToInt16(value), RegistryValueKind.DWord);
            }
        }
        public bool ValuesExpanded
        {
            // Both the getter and the setter use the registry name ValueExpanded, which differs
            // from the property name.
            get { return GetBoolRegistryValue("ValueExpanded"); }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("ValueExpanded", Convert.ToInt16(value), RegistryValueKind.DWord);
            }
        }
        public bool FormatExpanded
        {
            get { return GetBoolRegistryValue("FormatExpanded"); }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("FormatExpanded", Convert.ToInt16(value), RegistryValueKind.DWord);
            }
        }
        /// <summary>
        /// The setter accepts any Int32, but the getter converts through Convert.ToInt16. A stored
        /// value above 32767 therefore throws OverflowException instead of reading back.
        /// </summary>
        public Int32 TypesIndex
        {
            get
            {
                if (RegKeyADX != null)
                {
                    Object ValueData = RegKeyADX.GetValue("TypesIndex");
                    if (ValueData == null) return 0;
                    else return Convert.ToInt16(ValueData);
                }
                else return 0;
            }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("TypesIndex", value, RegistryValueKind.DWord);
            }
        }
        public Int32 ValuesIndex
        {
            get
            {
                if (RegKeyADX != null)
                {
                    Object ValueData = RegKeyADX.GetValue("ValuesIndex");
                    if (ValueData == null) return 0;
                    else return Convert.ToInt16(ValueData);
                }
                else return 0;
            }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("ValuesIndex", value, RegistryValueKind.DWord);
            }
        }
        /// <summary>
        /// Unlike the other integer settings, an absent value returns 23, while a null key still
        /// returns 0.
        /// </summary>
        public Int32 SpecialTypes
        {
            get
            {
                if (RegKeyADX != null)
                {
                    Object ValueData = RegKeyADX.GetValue("SpecialTypes");
                    if (ValueData == null) return 23;
                    else return Convert.ToInt16(ValueData);
                }
                else return 0;
            }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("SpecialTypes", value, RegistryValueKind.DWord);
            }
        }
        /// <summary>
        /// Follows the same pattern as TypesIndex: an absent value or a null key gives 0.
        /// </summary>
        public Int32 FormatMethods
        {
            get
            {
                if (RegKeyADX != null)
                {
                    Object ValueData = RegKeyADX.GetValue("FormatMethods");
                    if (ValueData == null) return 0;
                    else return Convert.ToInt16(ValueData);
                }
                else return 0;
            }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("FormatMethods", value, RegistryValueKind.DWord);
            }
        }
        /// <summary>
        /// Absent values give 0, and reads go through Int16 like the other integer getters.
        /// </summary>
        public Int32 ValuesMethod
        {
            get
            {
                if (RegKeyADX != null)
                {
                    Object ValueData = RegKeyADX.GetValue("ValuesMethod");
                    if (ValueData == null) return 0;
                    else return Convert.ToInt16(ValueData);
                }
                else return 0;
            }
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("ValuesMethod", value, RegistryValueKind.DWord);
            }
        }
        /// <summary>
        /// Same pattern: an absent value or a null key gives 0.
        /// </summary>
        public Int32 ValuesType
        {
            get
            {
                if (RegKeyADX != null)
                {
                    Object ValueData = RegKeyADX.GetValue("ValuesType");
                    if (ValueData == null) return 0;
                    else return Convert.ToInt16(ValueData);
                }
                else return 0;
            }
            // The value is written as a DWORD with no range check, and nothing is written when the
            // key is null.
            set
            {
                if (RegKeyADX != null) RegKeyADX.SetValue("ValuesType", value, RegistryValueKind.DWord);
            }
        }
    }
}
