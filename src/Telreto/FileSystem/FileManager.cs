using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;

namespace Telreto.FileSystem {
	/// <summary>
	/// FileManager
	/// </summary>
	public class FileManager : MonoBehaviour {
		#region Enums
		public enum Folder_Type {
			Data,
			Shader,
			UnityCache,
			ImgCache
		}
		#endregion

		#region Constructors

		public FileManager ()
		{
		}

		#endregion
		
		#region Methods

		#endregion
		
		#region Properties

		protected static string lookupName = "FileManager";
		
		static bool didFindBefore = false;
		
		static FileManager instance = null;
		
		/// <summary>
		/// Looked up once: after the first call, a null result is kept and GameObject.Find is never
		/// tried again, so the object must exist before the first access.
		/// </summary>
		public static FileManager Instance {
			get {
				if (instance == null && !didFindBefore) {
					// GameObject.Find returns null when no active object has this name, and then
					// instance stays null.
					GameObject found = GameObject.Find (lookupName);
					instance = found != null ? found.GetComponent<FileManager> () : null;
					if (instance == null) {
						UnityEngine.Debug.Log ("Couldn't find GameObject: " + lookupName);
					}
					didFindBefore = true;
					return instance;
				} else {
					return instance;
				}
			}
		}		
		
		private string dataFolder = "/local_data/";
		private string shaderFolder = "/shader/";
		private string unityCacheFolder = "/UnityCache/";
		private string ImgCacheFolder = "/_img_cache/";

		#endregion

		#region MonoBehaviour methods

		/// <summary>
		/// Both base paths are filled in here, so path-building calls made before Awake get a null
		/// base and resolve relative to the working directory.
		/// </summary>
		private void Awake() {
			cacheDir = Application.temporaryCachePath;
			fileDir = Application.persistentDataPath;
		}
		#endregion

		#region File I/O

		/// <summary>
		/// Returns a folder path ending in a slash so callers can append a file name directly; only
		/// ImgCache lives under the temporary cache path, and an unknown type gives an empty
		/// string.
		/// </summary>
		private string getFilePath(Folder_Type _fType) {
			string filePath = String.Empty;

			switch (_fType) {
			case Folder_Type.Data:
				filePath = fileDir + dataFolder;
				break;
			case Folder_Type.Shader:
				filePath = fileDir + shaderFolder;
				break;
			case Folder_Type.UnityCache:
				filePath = fileDir + unityCacheFolder;
				break;
			case Folder_Type.ImgCache:
				filePath = cacheDir + ImgCacheFolder;
				break;
			default:
				break;
			}

			return filePath;
		}

		/// <summary>
		/// 파일을 체크 합니다
		/// </summary>
		/// <returns><c>true</c>, File search OK, <c>false</c> File search Fail.</returns>
		/// <param name="_fType">Folder_Type.</param>
		public bool FileCheck(Folder_Type _fType, string _fileName) {
			string filePath = getFilePath(_fType);

			// The name is appended as is, so a name with slashes reaches into subfolders.
			filePath += _fileName;

			return System.IO.File.Exists(filePath);
		}

		/// <summary>
		/// 파일을 읽습니다.
		/// </summary>
		/// <returns>The read.</returns>
		/// <param name="_fType">_f type.</param>
		/// <param name="_fileName">_file name.</param>
		public string FileRead_String(Folder_Type _fType, string _fileName) {
			// 폴더 체크
			string filePath = getFilePath(_fType);

			filePath += _fileName;

			string _data = String.Empty;

			// 파일 읽기
			try {
				_data = System.IO.File.ReadAllText (filePath);
			} catch (System.IO.FileNotFoundException e) {
				UnityEngine.Debug.LogError(e.Message);
				return null;
			} catch (System.IO.DirectoryNotFoundException e) {
				UnityEngine.Debug.LogError(e.Message);
				return null;
			}

			return _data;
		}



		/// <summary>
		/// 파일을 읽습니다.
		/// </summary>
		/// <returns>The read.</returns>
		/// <param name="_fType">_f type.</param>
		/// <param name="_fileName">_file name.</param>
		public Hashtable FileRead_Hashtable(Folder_Type _fType, string _fileName) {
			// 폴더 체크
			string filePath = getFilePath(_fType);

			filePath += _fileName;

			string _data = String.Empty;

			// 파일 읽기
			try {
				_data = System.IO.File.ReadAllText (filePath);
			} catch (System.IO.FileNotFoundException e) {
				UnityEngine.Debug.LogError(e.Message);
				return null;
			} catch (System.IO.DirectoryNotFoundException e) {
				UnityEngine.Debug.LogError(e.Message);
				return null;
			}

			Hashtable hashtable = new Hashtable();

			// Overwrites the empty table; the result is null when the file text is not a JSON
			// object, so callers must check for null.
			hashtable = MiniJSON.jsonDecode (_data) as Hashtable;

			return hashtable;
		}
		
		/// <summary>
		/// 데이터를 저장합니다.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="_fType">_f type.</param>
		/// <param name="_fileName">_file name.</param>
		/// <param name="_data">_data.</param>
		public bool SaveData(Folder_Type _fType, string _fileName, string _data) {
			// 폴더 체크
			string filePath = getFilePath(_fType);
			
			// Creates the folder on first save; reads and checks never create it.
			if (!System.IO.Directory.Exists(filePath)) {
				System.IO.Directory.CreateDirectory(filePath);
			}

			string path = filePath + _fileName;
			
			// 파일 쓰기
			try {
				if(UnityEngine.Debug.isDebugBuild) {
					UnityEngine.Debug.Log("##### SaveData string : [" + path + "] #####");
				}


				// Replaces the whole file; there is no partial update.
				System.IO.File.WriteAllText (path, _data);

			} catch (Exception e) {
				UnityEngine.Debug.LogError(e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 데이터를 저장합니다.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="_fType">_f type.</param>
		/// <param name="_fileName">_file name.</param>
		/// <param name="_data">_data.</param>
		public bool SaveData(Folder_Type _fType, string _fileName, Hashtable _data) {
			// 폴더 체크
			string filePath = getFilePath(_fType);
			
			if (!System.IO.Directory.Exists(filePath)) {
				System.IO.Directory.CreateDirectory(filePath);
			}

			string path = filePath + _fileName;
			// Encoding happens outside the try block, so an encode failure throws instead of
			// returning false.
			string jsonData = MiniJSON.jsonEncode (_data);
			
			// 파일 쓰기
			try {
				System.IO.File.WriteAllText (path, jsonData);
			} catch (Exception e) {
				UnityEngine.Debug.LogError(e.Message);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// 삭제합니다.
		/// </summary>
		/// <returns>The file all.</returns>
		public bool DeleteFileAll(Folder_Type _fType) {
			string directoryPath = getFilePath(_fType);

			DirectoryInfo directory = new DirectoryInfo(directoryPath);

			if (directory.Exists) {
				foreach (DirectoryInfo di in directory.GetDirectories()) {
					DeleteAll(di.FullName);
				}
				foreach (FileInfo fi in directory.GetFiles()) {
					fi.Delete();
				}
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// 공통 사용 파일 삭제
		/// </summary>
		/// <returns><c>true</c>, if file removed was removed, <c>false</c> otherwise.</returns>
		/// <param name="_fileName">_file name.</param>
		public bool DeleteFile(Folder_Type _fType, string _fileName) {
			string path = getFilePath(_fType);
			path += _fileName;
			
			try {
				// File.Delete does not throw when the file is missing, so true also covers a file
				// that was never there.
				System.IO.File.Delete(path);
				return true;
			} catch (Exception e) {
				UnityEngine.Debug.LogError(e.Message);
				return false;
			}
		}

		/// <summary>
		/// 폴더, 하위 파일을 전부 삭제합니다.
		/// </summary>
		/// <param name="_path">Path.</param>
		private void DeleteAll(string _path) {
			foreach (string dir in System.IO.Directory.GetDirectories(_path)) {
				DeleteAll(dir);
			}
			
			DirectoryInfo folder = new DirectoryInfo(_path);
			foreach (FileInfo file in folder.GetFiles()) {
				if ((file.Attributes & FileAttributes.ReadOnly) > 0) {
					file.Attributes = FileAttributes.Normal;
				}
			}
			
			try {
				folder.Delete(true);
			} catch (Exception e) {
				UnityEngine.Debug.LogError(e.Message);
			}
		}
		#endregion

		#region FileSystem Path
		/// <summary>
		/// appPersistent File Directory 
		/// </summary>
		public string fileDir;

		/// <summary>
		/// appTemp file Directory
		/// </summary>
		public string cacheDir;	
		#endregion

	}
}
