/*
 * Caches loaded content by asset name on top of a ContentManager. Load always asks the
 * ContentManager first, then Add stores the result only if the name is not already cached, and Get
 * returns the cached object. As a result, the first object stored under a name is the one every
 * later call returns. Get throws KeyNotFoundException for unknown names and InvalidCastException
 * when T does not match the stored object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary
{
    public class ResourceManager
    {
        // variables
        private readonly ContentManager m_content;
        private readonly Dictionary<string, object> m_resources = new Dictionary<string, object>();

        // constructors
        public ResourceManager(ContentManager content)
        {
            m_content = content;
        }

        #region Public methods

        public T Load<T>(string assetName)
        {
            Add(assetName, m_content.Load<T>(assetName));
            return Get<T>(assetName);
        }

        /// <summary>
        /// Calls to Log are removed at compile time unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void Log(string s)
        {
            Console.WriteLine(s);
        }

        public void Add<T>(string assetName, T resource)
        {
            if (!m_resources.ContainsKey(assetName))
                m_resources[assetName] = resource;
        }

        public T Get<T>(string assetName)
        {
            return (T)m_resources[assetName];
        }

        #endregion Public methods
    }
}
