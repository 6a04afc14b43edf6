/*
 * Builds the per-type bundle folder paths under Application.persistentDataPath/AssetsBundle,
 * creating each folder when its property is read. ConfigDataFilePath names a file rather than a
 * folder, and reading it only ensures the root folder exists.
 */
using System.IO;

namespace TORVILOR
{
    public class AssetsBundlePathSetting
    {
        /// <summary>
        /// The bundle server that UpdateBundleFromWebService uses when it is given no address; this machine by default.
        /// </summary>
        public static string HTTPSERVER_ADDRESS = "http://localhost/";

        /// <summary>
        /// Every read checks for the folder and creates it if missing, so reading this property
        /// touches the disk.
        /// </summary>
        public static string AssetsBundleRootPath
        {
            get
            {
                return EnsurePath(UnityEngine.Application.persistentDataPath + "/AssetsBundle");
            }
        }

        /// <summary>
        /// 数据表文件路径
        /// </summary>
        public static string ConfigDataFilePath
        {
            get
            {
                // Only the root folder is ensured here. The file itself may not exist.
                return AssetsBundleRootPath + "/ConfigData.assetbundle";
            }
        }

        /// <summary>
        /// Model路径
        /// </summary>
        public static string ModelPath
        {
            get
            {
                return EnsurePath(AssetsBundleRootPath + "/Model");
            }
        }

        /// <summary>
        /// 场景路径
        /// </summary>
        public static string ScenePath
        {
            get
            {
                return EnsurePath(AssetsBundleRootPath + "/Scene");
            }
        }

        /// <summary>
        /// UI路径
        /// </summary>
        public static string UIPath
        {
            get
            {
                return EnsurePath(AssetsBundleRootPath + "/UI");
            }
        }

        /// <summary>
        /// 确保目录存在，如果不存在则创建
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>文件路径</returns>
        public static string EnsurePath(string path)
        {
            // CreateDirectory also creates any missing parent folders.
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }

        public static void EnsureAllPath()
        {
            // The values are discarded. Reading each property is what creates its folder.
            string path = ModelPath;
            path = UIPath;
            path = ScenePath;
        }
    }
}
