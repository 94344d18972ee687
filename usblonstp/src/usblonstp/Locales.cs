/*
 * Picks one language code for the whole process from a file under the all-users profile, falling
 * back to the first supported code, and looks up localized resource strings whose keys combine the
 * caller's type name, a string id and that code.
 */
using System;

namespace usblonstp
{
    class Locales
    {
		internal static readonly string[] VALID_LOCALES = {"en", "de"};
		private static string locale;
		
		private System.Type type;
		static Locales() {

			System.Text.StringBuilder path = new System.Text.StringBuilder(1000);
			frmMain.ExpandEnvironmentStrings("%ALLUSERSPROFILE%", path, 1000);
			String configFile = path.ToString() + "\\USBLogon\\language.dat";
			if (System.IO.File.Exists(configFile)) {
				// ReadAllText returns the whole file, so a trailing newline or space fails the
				// exact match below and the default language is used.
				locale = System.IO.File.ReadAllText(configFile);
			} else {
				// standard language:
				locale = VALID_LOCALES[0];
			}

			// check if file is correct and corrupt:
			if (Array.IndexOf(VALID_LOCALES, locale) == -1) {
				locale = VALID_LOCALES[0];
			}
		}
		
        public Locales(System.Type type)
        {
            this.type = type;
        }
        
        public static string Language {
        get {
        	return locale;
        } }
        
        public string this[string id] {
            get {
                // For a Locales built with typeof(Program) and locale "de", this["title"] looks up
                // the resource key Program_title_de.
                return Properties.Resources.ResourceManager.GetString(type.Name + "_" + id + "_" + locale);
            }
        }
        
        public static string Locale {
			get { return locale; }
			set { locale = value; }
		}
        
    }
}
