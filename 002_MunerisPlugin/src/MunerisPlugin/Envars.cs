using System.IO;
using Muneris;
using LitJson;
using UnityEngine;

namespace MunerisPlugin
{
	/// <summary>
	/// Fetches the app's envars from the server ("getEnvars"), first at start-up. A reply with params replaces the
	/// saved copy in persistentDataPath/envars.json, which is loaded and handed to every plugin.
	/// </summary>
	public class Envars : EnvarsPlugin
	{
		private class EnvarsCallback : RequestCallback
		{
			public void RequestComplete(WWW req, JsonData data, JsonData header)
			{
				if (data == null)
					return;
				File.WriteAllText(Application.persistentDataPath + "/envars.json", JsonMapper.ToJson(data));
				if (Manager.LoadVariables())
					Manager.ReconfigurePlugins();
			}

			public void RequestError(WWW req)
			{
				Manager.LogError("Unable to fetch envars: " + req.error);
			}
		}

		public void Initialize(VariableProvider config)
		{
			GetEnvars();
		}

		public void Reconfigure(VariableProvider config) {}

		public void GetEnvars()
		{
			Manager.Request("getEnvars", new EnvarsCallback());
		}
	}
}
