/*
 * Holds the document output type as a setting: Init sets it to Html, Load reads it from the
 * "out-type" entry and Save writes its enum name back under appSettings.
 */
using System;

using Jaldefen.Mve.Core;
using Jaldefen.Mve.MMDocCore;

namespace Jaldefen.Mve.MMDoc
{
	public class MMDocConfig:AbstractConfig
	{
		public MMDocConfig():base(){}
		
		private OutTypes outType;

		protected override void Load()
		{
			base.Load ();

			string node_value = GetAppSettingsEntry("out-type");

			// A missing entry leaves the current value unchanged, while a name that is not an
			// OutTypes member makes Enum.Parse throw.
			if (node_value != null)
				outType = (OutTypes) Enum.Parse(typeof(OutTypes),node_value);
		}

		protected override void Init()
		{
			outType = OutTypes.Html;

		}

		public override void Save()
		{
			base.Save ();

			SetKeyValue("appSettings", "out-type", Enum.GetName(typeof(OutTypes),outType));

		}

		internal OutTypes OutType 
		{
			get{ return outType;}
			set{outType = value;}
		}

	}
}
