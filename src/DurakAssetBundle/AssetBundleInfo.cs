using System;
using System.Collections.Generic;

namespace DurakAssetBundle
{
    /// <summary>
    /// Информация об отдельном ассет-баундле.
    /// </summary>
    internal struct AssetBundleInfo
    {
        /// <summary>
        /// Ссылка на ассет-баундл.
        /// </summary>
        public string url;
        /// <summary>
        /// Ссылка на ассет-баундл.
        /// </summary>
        public string rawUrl;
        /// <summary>
        /// Версия ассет-баундла.
        /// </summary>
        public uint version;
        /// <summary>
        /// Тип ассет-баундла.
        /// </summary>
        public string type;
        /// <summary>
        /// Мегабайты ассет-баундла.
        /// </summary>
        public float size;
    }

    /// <summary>
    /// A default instance of this struct leaves every field null, so check response before use.
    /// </summary>
    public struct AssetBundleResponseArray<T>
        where T : UnityEngine.Object
    {
        public string url;
        public string objectName;
        public T[] response;

        /// <summary>
        /// Прикрепление произвольных данных к ответу.
        /// </summary>
        public object[] data;
    }

    public struct AssetBundleResponseDictionary<T>
        where T : UnityEngine.Object
    {
        public string url;
        /// <summary>
        /// Several names here, while the single-object and array responses carry one name each.
        /// </summary>
        public string[] objectName;
        /// <summary>
        /// The dictionary is a reference type, so every copy of this struct shares it, and a change
        /// made through one copy shows in all.
        /// </summary>
        public Dictionary<string, T> response;

        /// <summary>
        /// Прикрепление произвольных данных к ответу.
        /// </summary>
        public object[] data;
    }

    public struct AssetBundleResponse<T>
        where T : UnityEngine.Object
    {
        public string url;
        public string objectName;
        public T response;

        /// <summary>
        /// Прикрепление произвольных данных к ответу.
        /// </summary>
        public object[] data;
    }
}
