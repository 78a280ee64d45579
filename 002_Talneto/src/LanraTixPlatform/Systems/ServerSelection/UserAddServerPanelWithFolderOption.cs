/*
 * Adds an optional local folder to the add-server panel. When the folder toggle is on, the record
 * takes the typed path if the directory exists, or if it can be created and the path contains a
 * drive name. A rejected path shows an error text and returns null, which stops the base panel
 * from storing the server.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ServerSelection
{
    public class UserAddServerPanelWithFolderOption : UserAddServerPanel
    {
        [SerializeField]
        private ToggleButtonHelper m_useLocalFolder;
        [SerializeField]
        private TMP_InputField m_folderPath;

        [SerializeField]
        private string m_incorrectPathError = "The provided folder path could not be created. Please check the folder path.";

        protected override void Awake()
        {
            base.Awake();
            m_useLocalFolder.OnClick += OnToggleClicked;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_useLocalFolder.OnClick -= OnToggleClicked;
        }

        private void OnToggleClicked()
        {
            // The click handler flips the toggle itself.
            m_useLocalFolder.SetToggle(!m_useLocalFolder.IsToggledOn);
        }

        protected override UserDefinedServer CreatUserDefinedServer()
        {
            var server = base.CreatUserDefinedServer();
            if (m_useLocalFolder.IsToggledOn)
            {
                // An existing directory is accepted as is, without the drive check.
                if (Directory.Exists(m_folderPath.text))
                {
                    server.FolderPath = m_folderPath.text;
                }
                else
                {
                    try
                    {
                        // The directory is created before the drive check, so it can exist even
                        // when the path is then rejected.
                        Directory.CreateDirectory(m_folderPath.text);
                        // Passes if the path contains any drive's name, compared ignoring case; on
                        // Windows these look like "C:\", so a relative path such as "data" is
                        // rejected.
                        if (DriveInfo.GetDrives().Any(x => m_folderPath.text.Contains(x.Name, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            server.FolderPath = m_folderPath.text;
                        }
                        else
                        {
                            throw new IOException();
                        }
                    }
                    catch (Exception)
                    {
                        m_serverConnectionText.text = m_incorrectPathError;
                        return null;
                    }
                    
                }
            }
            return server;
        }
    }
}
