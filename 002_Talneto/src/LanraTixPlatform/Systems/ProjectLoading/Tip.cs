/*
 * Holds one loading-screen tip as an asset: a title, a multi-line body and an image, set in the
 * inspector and read through read-only properties.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ProjectLoading
{
    public class Tip : ScriptableObject
    {
        #region Settings
        [SerializeField]
        private string m_title;
        [SerializeField, TextArea]
        private string m_body;
        [SerializeField]
        private Sprite m_image;

        public string Title => m_title;
        public string Body => m_body;
        public Sprite TipImage => m_image;
        #endregion
    }
}
