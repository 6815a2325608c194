/*
 * Lazily created singleton that sets the thread's UI culture from a language code and then serves
 * localized strings from the Writer.WriterStrings resources. The code is read from key Language in
 * section Data of .\data\data.dat, with the system culture name as fallback. LoadLanguageResources
 * must run before GetString can return anything but empty strings.
 */
using System;
using System.Drawing.Imaging;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

namespace belmeto
{
	/// <summary>
	/// Resource handling abstraction
	/// </summary>
	public class ResourceService
	{
		static object resourceServicelogLock;

		static ResourceService _instance;//---RESOURCE SERVICE singleton instance---
		public static ResourceService Instance
		{
			get
			{
				if( _instance == null ){
					_instance = new ResourceService();
					resourceServicelogLock = new object();
				}

				return _instance;
			}
		}

		private readonly object loadLock = new object();

		const string UILanugaeProperty = "UILanguage";
		const string StringResources = "Writer.WriterStrings";

		ResourceManager rm;
		public ResourceService()
		{
		}




		public void LoadLanguageResources()
		{
			lock (loadLock)
			{
				// A full name such as "zh-CN" that CultureInfo rejects is retried with its neutral
				// part "zh". If that also fails, the UI culture stays unchanged.
				try
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(CurrentLanguage);
				}
				catch (Exception ex)
				{
					try
					{
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(CurrentLanguage.Split('-')[0]);
					}
					catch (Exception ex2)
					{
					}
				}
				Writer.WriterStrings.Culture = Thread.CurrentThread.CurrentUICulture;
				rm = new ResourceManager(StringResources, GetType().Assembly);
			}
		}


		string currentLanguage;
		public string CurrentLanguage
		{
			get {
				// Each read goes back to the file, so the backing field only caches the most
				// recent value.
				currentLanguage = FileAssist.GetKeyValue("Language", "Data", ".\\data\\data.dat");
				if (string.IsNullOrEmpty(currentLanguage))
					currentLanguage = CultureInfo.CurrentCulture.Name;

				return currentLanguage;
			}
			set
			{
				// Compares against the last value read. The message is shown and the file written
				// only when the language actually changes.
				if(currentLanguage!=value)
				{
					Global.ShowMessage(Writer.WriterStrings.LanguageChangeMessage  );
					currentLanguage = value;
					FileAssist.SetKeyValue("Language", "Data", currentLanguage, ".\\data\\data.dat");
				}
			}
		}

		public string GetString(string name)
		{
			if (rm != null)
			{
				try
				{
					return rm.GetString(name, Writer.WriterStrings.Culture);
				}
				catch (Exception ex)
				{
					// Lookup exceptions become an empty string.
					return string.Empty;
				}
			}
			else
			{
				return string.Empty;
			}
		}

	}
}
