/*
 * Reads and writes the slam config XML: the model's position and rotation, the build timestamp and
 * the list of file names in the data folder. Every public method opens the document through
 * m_OpenQyXml and reads or changes one element. Methods that change something save through
 * m_SaveXml, and any exception becomes an ERROR FileResult. Getters return their value in message
 * as a string array, a Vector3 or a Quaternion. In the editor, open and save both use the
 * streaming config; on a device they use the persistent one. A missing file is first replaced by a
 * default document.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Xml;
using System.IO;
using System.Globalization;

namespace Zalravik.Slam
{
	/*配置文件格式
    <?xml version="1.0" encoding="utf-8"?>
	<ZalraVikConfig>
		<ZalraVikModel position="0.0,0.0,0.0" rotation="0.0,90.0,0.0"/>
		<ZalraVikBuild timestamp="2017-06-06/14:51:43.3611"/>
		<FileNameParent>
			<File>222.jpg</File>
		</FileNameParent>
	</ZalraVikConfig>
	  */
	public class ZalravikSlamDataXmlConfig
	{
		/// <summary>
		/// These element and attribute names are shared with ZalraVikDataFile's timestamp check, so
		/// renaming one changes what both read.
		/// </summary>
		public const string XML_ELEMENT_ROOT = "ZalraVikConfig";
		public const string XML_ELEMENT_BUILD = "ZalraVikBuild";
		public const string XML_ATTRIBUTE_TS = "timestamp";
		public const string XML_FILE_PARENT = "FileNameParent";

		//  模型属性
		public const string XML_ELEMENT_MODEL = "ZalraVikModel";
		public const string XML_ATTRIBUTE_POS = "position";
		public const string XML_ATTRIBUTE_ROT = "rotation";



		/// <summary>
		/// Sets the stream folder files name to xml.
		/// </summary>
		/// <returns>The stream folder files name to xml.</returns>
		public static FileResult SetStreamFolderFilesNameToConfig()
		{
			FileResult result = new FileResult();
			try
			{
				XmlDocument xmlDoc = m_OpenQyXml();

				XmlElement xmlEleFilesParent = xmlDoc.GetElementsByTagName(XML_FILE_PARENT)[0] as XmlElement;
				// RemoveAll drops every existing File child, and any attributes on the parent, so
				// the list is rebuilt from scratch.
				xmlEleFilesParent.RemoveAll();

				DirectoryInfo streamDir = new DirectoryInfo(SlamDataPath.strFolder);
				// Lists the streaming folder directly, so the list includes the .dat files and the
				// config itself. Only Unity's .meta files are skipped, and strFileImages later
				// keeps just the .jpg names.
				FileInfo[] filesInfo = streamDir.GetFiles();
				foreach (FileInfo item in filesInfo)
				{
					if(Path.GetExtension(item.FullName) == ".meta")
					{
						continue;
					}
					XmlElement xmlEleFile = xmlDoc.CreateElement("File");
					xmlEleFile.InnerText = item.Name;
					xmlEleFilesParent.AppendChild(xmlEleFile);
				}

				m_SaveXml(xmlDoc);
				result.status = FILE_STATUS.OK;
				result.message = "Zalravik slam XML set build time complete. ";
			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;
			}

			return result;
		}


		/// <summary>
		/// Gets the streaming folder files name from config.
		/// </summary>
		/// <returns>The streaming folder files name from config.</returns>
		public static FileResult GetStreamingFolderFilesNameFromConfig()
		{
			FileResult result = new FileResult();
			try
			{
				XmlDocument xmlDoc = m_OpenQyXml();

				XmlElement xmlEleFilesParent = xmlDoc.GetElementsByTagName(XML_FILE_PARENT)[0] as XmlElement;
				XmlNodeList xmlNodeList = xmlEleFilesParent.ChildNodes;

				List<string> imageFiles = new List<string>();

				// A non-element child such as a comment makes xmlEle null, and the resulting
				// exception makes the whole result ERROR.
				foreach (var item in xmlNodeList)
				{
					var xmlEle = item as XmlElement;
					imageFiles.Add(xmlEle.InnerText);
				}

				result.status = FILE_STATUS.OK;
				// message holds a string[] here, which strFileImages casts back.
				result.message = imageFiles.ToArray();
			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// Sets the time of the stamp.
		/// </summary>
		/// <returns>The build timestamp.</returns>
		public static FileResult SetTimeStamp()
		{
			FileResult result = new FileResult();
			try
			{

				XmlDocument xmlDoc = m_OpenQyXml();

				XmlElement xmlEleBuild = xmlDoc.GetElementsByTagName(XML_ELEMENT_BUILD)[0] as XmlElement;
				// In this custom format, '/' and ':' are the current culture's date and time
				// separators, so the text can vary with culture. m_ResetXml uses the same format
				// with DateTime.MinValue.
				xmlEleBuild.SetAttribute(XML_ATTRIBUTE_TS, DateTime.Now.ToString("yyyy-MM-dd/HH:mm:ss.ffff"));

				m_SaveXml(xmlDoc);
				result.status = FILE_STATUS.OK;
				result.message = "Zalravik slam XML set build time complete. ";
			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;
			}

			return result;

		}


        public static FileResult ResetMoldel() {
            FileResult result = new FileResult();
            try
            {
				// Each setter catches its own errors and reports them; the first failure is the
				// reset's result.
				FileResult position = ZalravikSlamDataXmlConfig.SetMoldelPosition(Vector3.zero);
				// Each setter opens and saves the file on its own, so a position written before a
				// failed rotation stays saved.
				FileResult rotation = ZalravikSlamDataXmlConfig.SetMoldelRotation(Quaternion.identity);
				if (position.status != FILE_STATUS.OK) return position;
				if (rotation.status != FILE_STATUS.OK) return rotation;

                result.status = FILE_STATUS.OK;
                result.message = "Zalravik slam reset XML complete. ";
            }
            catch (Exception ex)
            {
                result.status = FILE_STATUS.ERROR;
                result.message = ex.Message;
            }

            return result;
        }

        /// <summary>
		/// Gets the moldel position.
		/// </summary>
		/// <returns>The moldel position.</returns>
		public static FileResult GetMoldelPosition()
		{
			FileResult result = new FileResult();
			try
			{


				XmlDocument xmlDoc = m_OpenQyXml();
				// Only the first ZalraVikModel element is read.
				XmlElement xmlEleModel = xmlDoc.GetElementsByTagName(XML_ELEMENT_MODEL)[0] as XmlElement;
				string pStrPos = xmlEleModel.GetAttribute(XML_ATTRIBUTE_POS);

				result.status = FILE_STATUS.OK;

				// message carries a Vector3 on success, so callers check status before casting.
				result.message =m_StringToVector(pStrPos);

			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;

			}
			return result;
		}

		/// <summary>
		/// Gets the moldel rotation.
		/// </summary>
		/// <returns>The moldel rotation.</returns>
		public static FileResult GetMoldelRotation()
		{
			FileResult result = new FileResult();
			try
			{
				XmlDocument xmlDoc = m_OpenQyXml();
				XmlElement xmlEleModel = xmlDoc.GetElementsByTagName(XML_ELEMENT_MODEL)[0] as XmlElement;
				string pStrRot = xmlEleModel.GetAttribute(XML_ATTRIBUTE_ROT);

				result.status = FILE_STATUS.OK;
                Vector3 v = m_StringToVector(pStrRot);

                // The stored text is Euler degrees, which are turned back into a Quaternion for
                // message.
                result.message = Quaternion.Euler(v.x, v.y, v.z);
			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;

			}
			return result;
		}



		/// <summary>
		/// Sets the moldel position.
		/// </summary>
		/// <returns>The moldel position.</returns>
		/// <param name="pPosition">P position.</param>
		public static FileResult SetMoldelPosition(Vector3 pPosition)
		{
			FileResult result = new FileResult();
			try
			{
				XmlDocument xmlDoc = m_OpenQyXml();
				XmlElement xmlEleModel = xmlDoc.GetElementsByTagName(XML_ELEMENT_MODEL)[0] as XmlElement;
				xmlEleModel.SetAttribute(XML_ATTRIBUTE_POS, m_Vector3ToString(pPosition));


				m_SaveXml(xmlDoc);
				result.status = FILE_STATUS.OK;
				result.message = "Zalravik slam set model position complete.";

			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;

			}
			return result;
		}



		/// <summary>
		/// Sets the moldel rotation.
		/// </summary>
		/// <returns>The moldel rotation.</returns>
		/// <param name="pRotation">P rotation.</param>
		public static FileResult SetMoldelRotation(Quaternion pRotation)
		{
			FileResult result = new FileResult();
			try
			{
				XmlDocument xmlDoc = m_OpenQyXml();
				XmlElement xmlEleModel = xmlDoc.GetElementsByTagName(XML_ELEMENT_MODEL)[0] as XmlElement;
				// The rotation is stored as eulerAngles, which Unity gives in the range 0 to 360;
				// for example, a rotation of -90 about Y is written as 0,270,0.
				xmlEleModel.SetAttribute(XML_ATTRIBUTE_ROT, m_Vector3ToString(pRotation.eulerAngles));


				m_SaveXml(xmlDoc);
				result.status = FILE_STATUS.OK;
				result.message = "Zalravik slam set model rotation complete.";

			}
			catch (Exception ex)
			{
				result.status = FILE_STATUS.ERROR;
				result.message = ex.Message;

			}
			return result;
		}





		/// <summary>
		/// Opens the qy xml.
		/// </summary>
		/// <returns>The qy xml.</returns>
		private static XmlDocument m_OpenQyXml()
		{
			// On a device the persistent copy is edited. In the Windows, macOS or Linux editor the
			// streaming copy is edited, so editor changes go into the shipped data.
			string xmlFilePath = SlamDataPath.perFileQyConfig;
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.LinuxEditor)
			{
				xmlFilePath = SlamDataPath.strFileQyConfig;
			}
			
			// A missing file gets the default document, which is saved right away and returned
			// without a reload.
			if (!File.Exists(xmlFilePath))
			{
				XmlDocument doc = new XmlDocument();

				m_ResetXml(doc);
				m_SaveXml(doc);
				return doc;
			}
			else
			{
				XmlDocument doc = new XmlDocument();
				// A null resolver keeps Load from fetching external entities or DTDs.
				doc.XmlResolver = null;
				doc.Load(xmlFilePath);
				return doc;
			}
		}

		/// <summary>
		/// Ms the save xml.
		/// </summary>
		/// <param name="pDoc">P d.</param>
		private static void m_SaveXml(XmlDocument pDoc)
		{
			// Must pick the same path as m_OpenQyXml, or a save would land in a different file
			// from the one that was read.
			string xmlFilePath = SlamDataPath.perFileQyConfig;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.LinuxEditor)
			{
				xmlFilePath = SlamDataPath.strFileQyConfig;
			}

			pDoc.Save(xmlFilePath);
		}

		/// <summary>
		///  重置XML文件
		/// </summary>
		private static void m_ResetXml(XmlDocument pDoc)
		{
			string strPos = m_Vector3ToString(Vector3.zero);
			string strRot = m_Vector3ToString(Vector3.zero);

			// Builds the full default layout: the root, the model at 0,0,0 for both position and
			// rotation, a build timestamp of DateTime.MinValue and an empty file list.
			pDoc.RemoveAll();
			pDoc.AppendChild(pDoc.CreateElement(XML_ELEMENT_ROOT));

			XmlElement modelXmlElement = pDoc.CreateElement(XML_ELEMENT_MODEL);
			modelXmlElement.SetAttribute(XML_ATTRIBUTE_POS, strPos);
			modelXmlElement.SetAttribute(XML_ATTRIBUTE_ROT, strRot);
			pDoc.DocumentElement.AppendChild(modelXmlElement);

			XmlElement buildXmlElement = pDoc.CreateElement(XML_ELEMENT_BUILD);
			buildXmlElement.SetAttribute(XML_ATTRIBUTE_TS, DateTime.MinValue.ToString("yyyy-MM-dd/HH:mm:ss.ffff"));
			pDoc.DocumentElement.AppendChild(buildXmlElement);

			XmlElement xmlFilesParent = pDoc.CreateElement(XML_FILE_PARENT);
			pDoc.DocumentElement.AppendChild(xmlFilesParent);
		}



		//向量 -> 字符串
		private static string m_Vector3ToString(Vector3 pV3)
		{
			// Invariant culture keeps '.' as the decimal mark, so it cannot clash with the ','
			// separator; (1.5, 0, -2) becomes "1.5,0,-2".
			return pV3.x.ToString(CultureInfo.InvariantCulture) + "," + pV3.y.ToString(CultureInfo.InvariantCulture) + "," + pV3.z.ToString(CultureInfo.InvariantCulture);
		}

		//字符串 -> 向量
		private static Vector3 m_StringToVector(string pVectorStr)
		{
			// Expects at least three comma-separated invariant-culture numbers. Fewer parts throw,
			// and the exception reaches the caller's catch; extra parts are ignored.
			string[] result = pVectorStr.Split(new char[] { ',' });

			return new Vector3(float.Parse(result[0], CultureInfo.InvariantCulture), float.Parse(result[1], CultureInfo.InvariantCulture), float.Parse(result[2], CultureInfo.InvariantCulture));
		}
	}
}
