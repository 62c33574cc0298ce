/*
 * Holds a status-plus-message result, whose message carries either text or a returned value, and a
 * serializable area file header.
 */
using UnityEngine;
using System;

namespace Zalravik.Slam
{
	/// <summary>
	/// File result.
	/// </summary>
	public class FileResult
	{
		public FILE_STATUS status = FILE_STATUS.DEFAULT;
		public System.Object message = "Zalravik slam result not set value.";
	}


	[Serializable]
	public class AreaDescFileHeadInfo
	{
		public int pSize;
		public int fSzie;
		public string tStamp;

		public AreaDescFileHeadInfo()
		{
			// -1 is the unset value for both sizes.
			pSize = -1;
			fSzie = -1;
			DateTime dt = DateTime.MinValue;
			tStamp = dt.ToString("yyyy-MM-dd/HH:mm:ss.ffff");
		}
	}
}
