/*
 * Keeps the slam data files in the persistent data folder in step with the copies shipped in
 * streaming assets. CheckSlamDataFile compares the build timestamps in the two config files. When
 * they differ, or the persistent copy is missing, CopySlamFolderToPersistentPath copies the
 * config, the area description, the vocabulary and every .jpg the config lists. Each file is read
 * through WWW with a platform-specific URL prefix and a blocking wait, then written out with file
 * IO. SlamDataPath builds all the streaming and persistent paths from fixed folder and file names.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Text;


namespace Zalravik.Slam
{
	[RequireComponent(typeof(ZalraVikSlamEngine))]
	public class ZalraVikDataFile : MonoBehaviour
	{
		private string _logTag = "[ZalraVikEngine]: ";

		/// <summary>
		/// Gets the recog image.
		/// </summary>
		/// <returns>The recog image.</returns>
		/// <param name="file">File.</param>
		public Texture2D GetRecogImage(string file){
			Texture2D texture2D = null;
			string path = string.Empty;
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ){
				path = "file://" + file;
			}
			else if(Application.platform == RuntimePlatform.WindowsEditor ||  Application.platform == RuntimePlatform.WindowsPlayer){
				path = "file:///" + file;
			}
			else{
				Debug.LogError(_logTag +  "Not Support platform !!");
			}

			WWW www = new WWW(path);
			while (!www.isDone);
			// The loop above blocks the calling thread until the load finishes; on error the URL
			// is logged and null is returned.
			if (string.IsNullOrEmpty(www.error)){
				texture2D = www.texture;
			}
			else{
				Debug.LogError(www.error);
				Debug.LogError(path);
			}
			www.Dispose();
			return texture2D;
		}

		public void CheckSlamDataFile() {
			/*先检测persitent下文件夹和配置文件是否存在，
				如果存在则判断timestamp是否一样，再决定是否拷贝
						 */
			string strMsg = string.Empty;

			// Copying is the default; only matching timestamps in both configs turn it off.
			bool bFileNeedUpdate = true;
			if (Directory.Exists(SlamDataPath.perFolder)) {
				strMsg += "文件夹存在 --  yes " + "\n";
				if (File.Exists (SlamDataPath.perFileQyConfig)) {
					string persitentTimestamp = string.Empty;
					XmlDocument xmlDocPer = new XmlDocument ();
					// A null resolver keeps the loader from fetching external entities or DTDs.
					xmlDocPer.XmlResolver = null;
					xmlDocPer.Load (SlamDataPath.perFileQyConfig);
					// Expects at least one ZalraVikBuild element; the timestamp of the first one
					// is used.
					XmlElement xmlEleBuildInP = xmlDocPer.GetElementsByTagName (ZalravikSlamDataXmlConfig.XML_ELEMENT_BUILD) [0] as XmlElement;
					persitentTimestamp = xmlEleBuildInP.GetAttribute (ZalravikSlamDataXmlConfig.XML_ATTRIBUTE_TS);

					string streamingTimestamp = string.Empty;
					string streamFilePathQy = SlamDataPath.strFileQyConfig;
					// Platforms other than iOS and Windows get no prefix; on Android the streaming
					// assets path is already a jar URL that WWW reads.
					if (Application.platform == RuntimePlatform.IPhonePlayer) { 
						streamFilePathQy = "file://" + streamFilePathQy;
					} else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
						streamFilePathQy = "file:///" + streamFilePathQy;
					}
					WWW wwwStrFileQy = new WWW (streamFilePathQy);
					// Busy-waits on the calling thread until the request completes.
					while (!wwwStrFileQy.isDone) {
						
					}
					if (string.IsNullOrEmpty (wwwStrFileQy.error)) {
						//访问本地资源										
						byte[] bytes = wwwStrFileQy.bytes;
						// The config is parsed from the downloaded bytes, decoded as UTF-8,
						// because the streaming file is reached through WWW rather than a file
						// path.
						StringReader sr = new StringReader (Encoding.UTF8.GetString (bytes));
						XmlDocument xmlDocStr = new XmlDocument ();
						xmlDocStr.XmlResolver = null;
						xmlDocStr.Load (sr);
						XmlElement xmlEleBuildInS = xmlDocStr.GetElementsByTagName (ZalravikSlamDataXmlConfig.XML_ELEMENT_BUILD) [0] as XmlElement;
						streamingTimestamp = xmlEleBuildInS.GetAttribute (ZalravikSlamDataXmlConfig.XML_ATTRIBUTE_TS);
					} else {
						// A failed read is only logged; the comparison below still runs.
						Debug.LogError (_logTag + wwwStrFileQy.error);
					}
					wwwStrFileQy.Dispose ();

					// This is ordinal string equality: the same build written by SetTimeStamp
					// produces identical text in both files.
					if(persitentTimestamp == streamingTimestamp){
						bFileNeedUpdate = false;
					}

					strMsg += "persitent timestamp："+ persitentTimestamp + "\nstream timestamp："+ streamingTimestamp + "\n";
				}
			}

			if(bFileNeedUpdate){
				// CheckSlamDataFile returns nothing, so the copy outcome only reaches the log.
				FileResult result = CopySlamFolderToPersistentPath();
				if (result.status == FILE_STATUS.OK) {
					Debug.Log (_logTag + result.message);
				} else {
					Debug.LogWarning (_logTag + result.message);
				}
			}

			strMsg += "是否拷贝：" + bFileNeedUpdate;
		}


		/// <summary>
		/// Copies the slam folder to persistent path.
		/// </summary>
		/// <returns>The slam folder to persistent path.</returns>
		public FileResult CopySlamFolderToPersistentPath()
		{
			FileResult result = new FileResult();
			try
			{
				// Creates the persistent folder if needed, so File.Create below has a directory to
				// write into.
				DirectoryInfo folderInfo = new DirectoryInfo(SlamDataPath.perFolder);
				if (!folderInfo.Exists)
				{
					folderInfo.Create();
				}

				//拷贝数据文件
				m_CopyFileFromStrToPer(SlamDataPath.strFileQyConfig, SlamDataPath.perFileQyConfig);
				m_CopyFileFromStrToPer(SlamDataPath.strFileAreaDec, SlamDataPath.perFileAreaDec);
				m_CopyFileFromStrToPer(SlamDataPath.strFileVocabulary, SlamDataPath.perFileVocabulary);


				//拷贝图片资源
				string[] strImages = SlamDataPath.strFileImages;
				// The image list comes from the config file that m_OpenQyXml picks, which outside
				// the editor is the persistent copy written just above. Each listed .jpg keeps its
				// file name in the persistent folder.
				foreach (string item in strImages)
				{
					m_CopyFileFromStrToPer(item, Path.Combine(SlamDataPath.perFolder, Path.GetFileName(item)));
				}

				// m_CopyFileFromStrToPer only logs a file whose read fails, so OK here means no
				// exception was thrown, not that every file arrived.
				result.status = FILE_STATUS.OK;
				result.message = "Zalravik slam copy data folder to persistent path successfully. Sandbox path:" + SlamDataPath.perFolder;
			}
			catch (System.Exception ex)
			{
				// Any exception, such as one from creating the folder or writing a file, stops the
				// copy at that file and is reported in message.
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// Ms the copy file from string to per.
		/// </summary>
		/// <param name="pStrFilePath">P string file path.</param>
		/// <param name="pPerFilePath">P per file path.</param>
		void m_CopyFileFromStrToPer(string pStrFilePath, string pPerFilePath) {
			// Uses the same URL rule as CheckSlamDataFile; the argument is a plain path.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				pStrFilePath = "file://" + pStrFilePath;
			}
			else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				pStrFilePath = "file:///" + pStrFilePath;
			}

			WWW www = new WWW(pStrFilePath);
			while (!www.isDone)
			{

			}

			if (string.IsNullOrEmpty(www.error))
			{
				byte[] bytes = www.bytes;
				if (File.Exists(pPerFilePath))
				{
					File.Delete(pPerFilePath);
				}

				FileStream fs = File.Create(pPerFilePath);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else
			{
				// On a failed read, the existing persistent file is left as it was.
				Debug.LogWarning(_logTag +  "copy file wrong !!!!   " + www.error);
			}
			www.Dispose();

		}




	}

	/// <summary>
	/// Holds the fixed layout of the slam data folder, which is mirrored under streaming assets and
	/// persistent data.
	/// </summary>
	public class SlamDataPath
	{
		/*Streaming路径下存放的数据格式：
		 * ZalravikSlamData
		 * |__ZalraVikAreaDesc.dat  
		 * |__ZalraVikVoc.dat  
		 * |__ZalraVikDataConfig.xml 
		 * |__123.jpg
		 * |__456.jpg
		 * 
		 * 
		 * Persistent路径下存放的数据格式：
		 * ZalravikSlamData
		 * |__ZalraVikAreaDesc.dat  
		 * |__ZalraVikVoc.dat  
		 * |__ZalraVikDataConfig.xml 
		 * |__123.jpg
		 * |__456.jpg
		 */ 

		private const string _FOLDER_NAME = "ZalravikSlamData";
		private const string _FILE_NAME_DESCRIPTION = "ZalraVikAreaDesc.dat";
		private const string _FILE_NAME_VOCABULARY = "ZalraVikVoc.dat";
		private const string _FILE_NAME_Config = "ZalraVikDataConfig.xml";
		private static string m_strFolder = Path.Combine(Application.streamingAssetsPath, _FOLDER_NAME);
		private static string m_perFolder = Path.Combine(Application.persistentDataPath, _FOLDER_NAME);




		/// <summary>
		/// Slam data的StreamingAsset文件
		/// </summary>
		public static string strFolder
		{
			get { return m_strFolder; }
		}

		/// <summary>
		/// 获取当前所在的streaming文件夹下所有的识别图片路径
		/// </summary>
		/// <value>The string file image.</value>
		public static string[] strFileImages
		{
			get
			{
				// Names come from the config's FileNameParent entries rather than from a directory
				// listing.
				FileResult result = ZalravikSlamDataXmlConfig.GetStreamingFolderFilesNameFromConfig();
				if (result.status == FILE_STATUS.OK)
				{
					List<string> resultList = new List<string>();
					string[] fileNames = result.message as string[];

					foreach (string item in fileNames)
					{
						string fileName = Path.Combine(strFolder, item);
						// The extension check is exact and case-sensitive: photo.jpg passes, while
						// photo.JPG and photo.jpeg do not.
						if(Path.GetExtension(fileName) == ".jpg")
						{
							resultList.Add(fileName);
						}
					}

					return resultList.ToArray();
				}
				else
				{
					// A config that cannot be read yields an empty list, so no images are copied.
					return new string[] { };
				} 
			}
		}

		/// <summary>
		/// 获取当前所在的streaming文件夹下AreaDesc
		/// </summary>
		/// <value>The string file area dec.</value>
		public static string strFileAreaDec
		{
			get { return Path.Combine(m_strFolder, _FILE_NAME_DESCRIPTION); }
		}

		/// <summary>
		///  获取当前所在的streaming文件夹下vocabulary
		/// </summary>
		/// <value>The string file vocabulary.</value>
		public static string strFileVocabulary
		{
			get { return Path.Combine(m_strFolder, _FILE_NAME_VOCABULARY); }
		}

		/// <summary>
		///  获取当前所在的streaming文件夹配置文件
		/// </summary>
		/// <value>The string file qy config.</value>
		public static string strFileQyConfig
		{
			get { return Path.Combine(m_strFolder, _FILE_NAME_Config); }
		}

       /// <summary>
		/// Slam data的Persistent文件路径
		/// </summary>
		public static string perFolder
		{
			get { return m_perFolder; }
		}


		/// <summary>
		///  获取当前所在的persistent文件夹下图片
		/// </summary>
		/// <value>The per file image.</value>
		public static string[] perFileImages
		{
			get
			{
				DirectoryInfo perFileDir = new DirectoryInfo(m_perFolder);
				// GetFiles throws if the persistent folder does not exist yet.
				FileInfo[] perFilesInfo = perFileDir.GetFiles();
				List<string> resultList = new List<string>();
				foreach (FileInfo item in perFilesInfo) {
					if(Path.GetExtension(item.FullName) == ".jpg")
					{
						resultList.Add(Path.Combine(m_perFolder, item.Name));
					}
				}

				return resultList.ToArray();
			}
		}

		/// <summary>
		/// 获取当前所在的persistent文件夹下AreaDesc
		/// </summary>
		/// <value>The string file area dec.</value>
		public static string perFileAreaDec
		{
			get { return Path.Combine(m_perFolder, _FILE_NAME_DESCRIPTION); }
		}

		/// <summary>
		/// 获取当前所在的persistent文件夹下vocabulary
		/// </summary>
		/// <value>The per file vocabulary.</value>
		public static string perFileVocabulary
		{
			get { return Path.Combine(m_perFolder, _FILE_NAME_VOCABULARY); }
		}

		/// <summary>
		///  获取当前所在的persistent文件夹配置文件
		/// </summary>
		/// <value>The string file qy config.</value>
		public static string perFileQyConfig
		{
			get { return Path.Combine(m_perFolder, _FILE_NAME_Config); }
		}

	}
}
