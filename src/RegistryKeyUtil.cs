/*
 * Wraps one current registry key, CurKey, under a base hive that defaults to HKEY_LOCAL_MACHINE.
 * Callers set SubKey, directly or through SetKeyName, then call Open or CreateKey, read, write or
 * delete values through CurKey, and finally Close. When no key is open, the value methods return
 * false, an empty string or 0 instead of throwing.
 */
using System;

namespace Garmetec.OpenLDV.ControlPanel {
    internal class RegistryKeyUtil{
	
        /// <summary>
        /// Public and replaceable, so a caller can point SubKey at another hive before calling Open
        /// or CreateKey.
        /// </summary>
        public Microsoft.Win32.RegistryKey BaseRegKey = Microsoft.Win32.Registry.LocalMachine; 
        /// <summary>
        /// Null whenever no key is open; each value and delete method checks it before touching the
        /// registry.
        /// </summary>
        public Microsoft.Win32.RegistryKey CurKey;	
        public string SubKey = ""; 
		
        public RegistryKeyUtil(){}
        /// <summary>
        /// An empty SubKey returns false and leaves CurKey as it was. Otherwise the result is
        /// whatever OpenSubKey gives, so a missing subkey leaves CurKey null and returns false.
        /// </summary>
        public bool Open(bool writable){
            if (SubKey != ""){
                // The base key stays open for later calls; a key opened before is closed first.
                Close();
                CurKey = BaseRegKey.OpenSubKey(SubKey, writable);
                if (CurKey != null){
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Opens read-only, so the Set and Delete methods will throw on the key this opens.
        /// </summary>
        public bool Open() {
            return Open(false);
        }
        public void Close(){
            if (CurKey != null){
                CurKey.Close();
                CurKey = null;
            }
        }
        /// <summary>
        /// Closes a key the caller owns and clears the caller's variable through ref, so calling it
        /// twice on the same variable does nothing the second time.
        /// </summary>
        public void Close(ref Microsoft.Win32.RegistryKey key)
        {
            if (key != null)
            {
                key.Close();
                key = null;
            }
        }
        /// <summary>
        /// CreateSubKey creates the subkey if it is missing or opens the existing one writable, and
        /// either way it becomes the current key.
        /// </summary>
        public bool CreateKey(){	
            Close();
            CurKey = BaseRegKey.CreateSubKey(SubKey);
            if (CurKey != null){
                return true;
            }
            return false;        
        }
        /// <summary>
        /// Leaves CurKey alone; the created key belongs to the caller, who has to close it, for
        /// example with Close(ref).
        /// </summary>
        public bool CreateKey(ref Microsoft.Win32.RegistryKey newKey)
        {
            newKey = BaseRegKey.CreateSubKey(SubKey);       
            if (newKey != null)
            {
                return true;
            }
            return false;
        }
        public bool CreateSubKey(Microsoft.Win32.RegistryKey newKey)
        {            
            if (newKey != null)
            {
                CurKey = newKey.CreateSubKey(SubKey);
            }
            if (CurKey != null)
            {
                return true;
            }
            return false;
        }        
        /// <summary>
        /// A missing value gives an empty string, since Convert.ToString turns a null object into
        /// string.Empty; a non-string value comes back in its string form.
        /// </summary>
        public string GetStringValue(string valueName){	
            string stringValue = "";
            if (CurKey != null){
                stringValue = Convert.ToString(CurKey.GetValue(valueName));
            }
            return stringValue;
        }        
        public bool SetStringValue(string valueName, string strValue){	
            if (CurKey != null){
                CurKey.SetValue(valueName, strValue);
                return true;
            }
            return false;
        }        
        /// <summary>
        /// A missing value reads as 0 through Convert.ToInt32 of null; a stored string that is not
        /// numeric throws FormatException.
        /// </summary>
        public int GetDWordValue(string valueName){	
            int dwordValue = 0;
            if (CurKey != null){
                dwordValue = Convert.ToInt32(CurKey.GetValue(valueName));
            }
            return dwordValue;
        }        
        /// <summary>
        /// The default applies only when the value is missing from an open key; with no key open
        /// the result is 0. Example: no CurKey and defaultValue 5 gives 0.
        /// </summary>
        public int GetDWordValue(string valueName, int defaultValue){	
            int dwordValue = 0;
            if (CurKey != null){
                dwordValue = Convert.ToInt32(CurKey.GetValue(valueName, defaultValue));
            }
            return dwordValue;
        }        
        public bool SetDWordValue(string valueName, int dwordValue){	
            if (CurKey != null){
                // The DWord kind is given explicitly, so the stored type does not depend on
                // inference from the boxed int.
                CurKey.SetValue(valueName, dwordValue, Microsoft.Win32.RegistryValueKind.DWord);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Renaming closes the current key, so Open or CreateKey must be called again before values
        /// under the new path can be read.
        /// </summary>
        public void SetKeyName(string stringName)
        {		
            SubKey = stringName;
            Close();
        }
        public bool DeleteValue(string stringName){		
            if (CurKey != null){
                // With throwOnMissingValue false, deleting an absent value still returns true.
                CurKey.DeleteValue(stringName, false);
                return true;
            }
            return false;
        }        
        public bool DeleteSubKey(string stringName)
        {
            if (CurKey != null)
            {
                // An absent subkey is ignored, but a subkey that still has child subkeys makes
                // DeleteSubKey throw.
                CurKey.DeleteSubKey(stringName, false);
                return true;
            }
            return false;
        }
        public bool DeleteSubKey(Microsoft.Win32.RegistryKey key, string stringName)
        {
            if (key != null)
            {
                key.DeleteSubKey(stringName, false);
                return true;
            }
            return false;
        }
    }
}
