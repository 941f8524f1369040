/*
 * Browses terrain models in the editor. Start asks the server for every terrain entry, keeps the
 * nonzero wave_bg values as a sorted list with no duplicates, and loads the first one. OnGUI then
 * draws arrow buttons and a text field for choosing an ID, a label with the loaded ID and its
 * position, and a button that switches between the normal and victory cameras. Each load destroys
 * the previous model, instantiates the new one on layer 10, looks its shaders up again and hides
 * parts of the HEX hierarchy to match the active camera. m_allIds, m_currentIdIndex and
 * m_selectedModelId are shared by the GUI code and the loader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace Zalletix
{
    //===============================
    /// <summary>
    /// Used to load Field (Terrain) models in the Unity Editor
    /// </summary>
    public class TerrainModelLoader : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.Camera  m_cam;
        [SerializeField]
        UnityEngine.Camera  m_victoryCam;
        [SerializeField]
        Color               m_colorDefault;
        [SerializeField]
        Color               m_colorGood;
        [SerializeField]
        Color               m_colorBad;
        /// <summary>
        /// Holds the contents of the ID text field, which can be any text the user types, so all
        /// code that parses it checks IsNumeric first.
        /// </summary>
        private string      m_selectedModelId = "0";
        private GameObject  m_loadedModel;
        private uint        m_loadedModelId;
        /// <summary>
        /// Sorted ascending, with no duplicates and no 0; once filled, m_min and m_max equal its
        /// first and last values.
        /// </summary>
        private List<uint>  m_allIds;
        private uint        m_min;
        private uint        m_max;
        /// <summary>
        /// Stays false when the server gives no usable IDs, which keeps OnGUI from drawing
        /// anything.
        /// </summary>
        private bool        m_idsLoaded;
        /// <summary>
        /// Position in m_allIds of the model last requested, or -1 if LoadModel got an ID that is
        /// not in the list.
        /// </summary>
        private int         m_currentIdIndex;

        //=============================
        IEnumerator Start()
        {
            // A loading dialog covers the server request; a null reply ends Start with the GUI
            // still hidden.
            LoadWaitDlgManager.LoadStart(true, 0.5f);

            IEnumerator async = ServerData.GetData(new string[] {"GetAllTerrainIds"}, string.Empty);
            yield return async;

            LoadWaitDlgManager.LoadEnd();

            if (async.Current == null)
                yield break;
            
            JSONNode result = (JSONNode)async.Current;

            m_allIds = new List<uint>();
            m_min    = uint.MaxValue;
            m_max    = 0;

            if(result != null && result.Count > 0)
            {
                if(result["GetAllTerrainIds"].Count > 0)
                {
                    for(int i=0;i<result["GetAllTerrainIds"].Count;++i)
                    {
                        uint terrainId = result["GetAllTerrainIds"][i]["wave_bg"].AsUInt;

                        if(terrainId == 0)
                            continue;

                        // Inserts before the first larger value, or appends when no value is
                        // larger, which keeps the list sorted, e.g. [3, 7] plus 5 gives [3, 5, 7]
                        // and [3, 7] plus 9 gives [3, 7, 9]. Values already present and 0 are
                        // skipped.
                        if(!m_allIds.Contains(terrainId))
                        {
                            if(m_allIds.Count == 0)
                            {
                                m_allIds.Add(terrainId);
                            }
                            else
                            {
                                for(int j=0; j<m_allIds.Count; ++j)
                                {
                                    if(terrainId < m_allIds[j])
                                    {
                                        if(j == (m_allIds.Count - 1))
                                        {
                                            m_allIds.Insert(j, terrainId);
                                        }
                                        else
                                        {
                                            m_allIds.Insert(j, terrainId);
                                        }

                                        break;
                                    }
                                    else if(j == (m_allIds.Count - 1))
                                    {
                                        m_allIds.Add(terrainId);
                                        break;
                                    }
                                }
                            }

                            if(terrainId < m_min)
                                m_min = terrainId;

                            if(terrainId > m_max)
                                m_max = terrainId;
                        }
                    }
                }
            }

            // With at least one ID, the GUI is enabled and the lowest ID is shown and loaded.
            if(m_allIds.Count > 0)
            {
                m_idsLoaded = true;
                m_selectedModelId = m_allIds[0].ToString();
                LoadModel(m_allIds[0]);
            }
        }

        //============================
        public void LoadModel(uint modelId)
        {
            // The index is set at once, so the arrows and the info label refer to the new ID while
            // its asset is still loading.
            m_currentIdIndex = m_allIds.IndexOf(modelId);
            StartCoroutine(LoadModel(modelId, Vector3.zero, Quaternion.identity));
        }

        //============================
        private IEnumerator LoadModel(uint modelId, Vector3 loc, Quaternion rot)
        {
            // Destroy previously loaded model
            if(m_loadedModel != null)
            {
                // The old model is destroyed before the new one is requested, so nothing is shown
                // during the load.
                GameObject.Destroy(m_loadedModel);
                m_loadedModelId = 0;
            }

            LoadWaitDlgManager.LoadStart(true, .5f);

            GameObject map = null;
            ResourceManager res = new ResourceManager();

            // Loads the asset from fieldmodel by ID and waits for it. The loader is released
            // afterwards whether or not the load started, and m_loadedModelId is set only after
            // this wait.
            if(res.LoadResourceAsync("fieldmodel", modelId.ToString(), modelId, true, false, false))
            {
                while(res.IsLoading())
                {
                    yield return null;
                }
                
                map = res.UpdateAssetResource();
            }

            LoadWaitDlgManager.LoadEnd();
            res.ReleaseResource();
            res.Finalization();
            res = null;
            m_loadedModelId = modelId;

            // Load the requested map
            m_loadedModel = (GameObject)Object.Instantiate(map, loc, rot);

            // Set Layers
            m_loadedModel.SetLayerRecursively(10);
            
            // Rendering fix
            Renderer[] renderers = m_loadedModel.GetComponentsInChildren<Renderer>();

            // Each child renderer gets its shared material's shader replaced by the one
            // Shader.Find returns for the same name, while the root's own renderer is skipped.
            // Because sharedMaterial is used, every object that shares the material is affected.
            for(int i=0;i<renderers.Length;++i)
            {
                if(renderers[i] == m_loadedModel.GetComponent<Renderer>())
                    continue;

                string shaderName           = renderers[i].sharedMaterial.shader.name;
                renderers[i].sharedMaterial.shader = Shader.Find(shaderName);
            }

            // Deactivate boss if active
            Transform boss = m_loadedModel.transform.Find("HEX/boss");
            // The boss is hidden on every load; nothing in this class shows it again.
            if(boss != null)
            {
                boss.gameObject.SetActive(false);
            }

            // Deactivate characters if the victory camera is active
            if(m_victoryCam.gameObject.activeSelf)
            {
                // Ally chars
                Transform allyChars = m_loadedModel.transform.Find("HEX/ally");
                // With the victory camera on, the ally and enemy groups start hidden, matching
                // what DisplayCamToggle does when it switches to that camera.
                if(allyChars != null)
                {
                    allyChars.gameObject.SetActive(false);
                }

                // Enemy chars
                Transform enemyChars = m_loadedModel.transform.Find("HEX/enemy");
                if(enemyChars != null)
                {
                    enemyChars.gameObject.SetActive(false);
                }
            }
        }

        //==============================
        private void OnGUI()
        {
            // Runs for each GUI event; nothing is drawn until the IDs have loaded.
            if(!m_idsLoaded)
                return;
            
            DisplayTerrainSelection();
            DisplayTerrainInfo();
            DisplayCamToggle();
        }

        //==============================
        private void DisplayTerrainSelection()
        {
            // The styles are rebuilt on every OnGUI call and differ only in text colour and font
            // size: the default colour for the field and arrows, good or bad for the load control,
            // and 60 for the arrows against 40 elsewhere.
            GUIStyleState defaultState      = new GUIStyleState
            {
                textColor                   = m_colorDefault,
                background                  = Texture2D.whiteTexture
            };

            GUIStyleState bad_state         = new GUIStyleState
            {   
                textColor                   = m_colorBad,
                background                  = Texture2D.whiteTexture
            };
            
            GUIStyleState good_state        = new GUIStyleState
            {   
                textColor                   = m_colorGood,
                background                  = Texture2D.whiteTexture
            };
            
            GUIStyle defaultModelSelectStyle = new GUIStyle
            {
                normal                      = defaultState,
                fontSize                    = 40
            };
            
            GUIStyle badModelSelectStyle    = new GUIStyle
            {
                normal                      = bad_state,
                fontSize                    = 40
            };
            
            GUIStyle goodModelSelectStyle   = new GUIStyle
            {
                normal                      = good_state,
                fontSize                    = 40
            };
            
            GUIStyle arrowStyle             = new GUIStyle
            {
                normal                      = defaultState,
                fontSize                    = 60
            };

            GUIStyle textStyle              = new GUIStyle
            {
                alignment                   = TextAnchor.MiddleCenter
            };
            
            GUILayout.BeginHorizontal(textStyle);

            if(GUILayout.Button("<", arrowStyle))
            {
                DecreaseSelectedModelId();
            }

            // Free text: the user can type any ID, and the arrows and the load button interpret
            // it.
            m_selectedModelId                 = GUILayout.TextField(m_selectedModelId, defaultModelSelectStyle);

            if(GUILayout.Button(">", arrowStyle))
            {
                IncreaseSelectedModelId();
            }

            GUILayout.EndHorizontal();

            // A Load Model button appears only for a numeric ID that is in the list; any other
            // text gets the same words as an inert label in the bad colour.
            if(IsNumeric(m_selectedModelId))
            {
                uint id = uint.Parse(m_selectedModelId);

                if(m_allIds.Contains(id))
                {
                    if(GUILayout.Button("Load Model", goodModelSelectStyle))
                    {
                        LoadModel(uint.Parse(m_selectedModelId));
                    }
                }
                else
                {
                    GUILayout.Label("Load Model", badModelSelectStyle);
                }
            }
            else
            {
                GUILayout.Label("Load Model", badModelSelectStyle);
            }

            
        }

        //==============================
        private bool IsNumeric(string check)
        {
            // True only for a nonempty string made entirely of digit characters, e.g. "12" passes
            // while "1a", "-1" and "" fail.
            if (string.IsNullOrEmpty(check))
                return false;
            
            foreach(char c in check)
            {
                if (!char.IsDigit(c))
                    return false;
            }
            return true;
        }

        //============================
        private void IncreaseSelectedModelId()
        {
            // A listed ID steps to the next index, and an unlisted ID above m_max wraps to index
            // 0. Any other unlisted ID counts up to the next listed one, which exists because
            // m_max is listed, e.g. text "4" with [3, 5, 7] loads 5. Non-numeric text steps from
            // the current index.
            if(IsNumeric(m_selectedModelId))
            {
                uint id = uint.Parse(m_selectedModelId);

                // Find the next highest ID in the list if the id is not in the list
                if(m_allIds.Contains(id))
                {
                    m_currentIdIndex = m_allIds.IndexOf(id);
                    m_currentIdIndex++;
                }
                else
                {
                    if(id > m_max)
                    {
                        m_currentIdIndex = 0;
                    }
                    else
                    {
                        while(!m_allIds.Contains(id))
                            id++;

                        m_currentIdIndex = m_allIds.IndexOf(id);
                    }
                }
            }
            else
            {
                m_currentIdIndex++;
            }

            // Stepping past the last index wraps to the first, e.g. from 7 in [3, 5, 7] back to 3.
            if(m_currentIdIndex == m_allIds.Count)
            {
                m_currentIdIndex = 0;
            }

            m_selectedModelId = m_allIds[m_currentIdIndex].ToString();
            LoadModel(m_allIds[m_currentIdIndex]);
        }

        //============================
        private void DecreaseSelectedModelId()
        {
            // Mirrors IncreaseSelectedModelId: an unlisted ID below m_min wraps to the last index,
            // and any other unlisted ID counts down to the next lower listed one, e.g. "6" with
            // [3, 5, 7] loads 5.
            if(IsNumeric(m_selectedModelId))
            {
                uint id = uint.Parse(m_selectedModelId);

                // Find the next lower ID in the list if the id is not in the list
                if(m_allIds.Contains(id))
                {
                    m_currentIdIndex = m_allIds.IndexOf(id);
                    m_currentIdIndex--;
                }
                else
                {
                    if(id < m_min)
                    {
                        m_currentIdIndex = m_allIds.Count - 1;
                    }
                    else
                    {
                        while(!m_allIds.Contains(id))
                            id--;

                        m_currentIdIndex = m_allIds.IndexOf(id);
                    }
                }
            }
            else
            {
                m_currentIdIndex--;
            }

            // Stepping below index 0 wraps to the last ID.
            if(m_currentIdIndex < 0)
            {
                m_currentIdIndex = m_allIds.Count - 1;
            }

            // The text field is overwritten with the chosen ID before the load starts.
            m_selectedModelId = m_allIds[m_currentIdIndex].ToString();
            LoadModel(m_allIds[m_currentIdIndex]);
        }

        //==============================
        private void DisplayTerrainInfo()
        {
                                    
            GUIStyleState state         = new GUIStyleState
            {   
                textColor               = m_colorDefault,
                background              = Texture2D.whiteTexture
            };

            
            // Drawn only while a model exists, with a 1-based position, e.g. index 0 of 12 IDs
            // reads (1/12).
            if(m_loadedModel != null)
            {
                GUIStyle nameStyle      = new GUIStyle
                {
                    normal              = state,
                    fontSize            = 40
                };

                GUILayout.Label("Model Id: " + m_loadedModelId + " (" + (m_currentIdIndex + 1) + "/" + m_allIds.Count + ")", nameStyle);
            }
        }

        //================================
        private void DisplayCamToggle()
        {
                        
            GUIStyleState goodState         = new GUIStyleState
            {   
                textColor                   = m_colorGood,
                background                  = Texture2D.whiteTexture
            };
            
            GUIStyle camStyle               = new GUIStyle
            {
                normal                      = goodState,
                fontSize                    = 40
            };

            // The button swaps which camera is active. Switching to the victory camera hides the
            // loaded model's ally and enemy groups, and switching back shows them again; the boss
            // stays hidden either way.
            if(m_cam.gameObject.activeSelf)
            {
                if(GUILayout.Button("Show Victory Camera", camStyle))
                {
                    m_cam.gameObject.SetActive(false);
                    m_victoryCam.gameObject.SetActive(true);

                    // Ally chars
                    Transform allyChars = m_loadedModel.transform.Find("HEX/ally");
                    if(allyChars != null)
                    {
                        allyChars.gameObject.SetActive(false);
                    }

                    // Enemy chars
                    Transform enemyChars = m_loadedModel.transform.Find("HEX/enemy");
                    if(enemyChars != null)
                    {
                        enemyChars.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if(GUILayout.Button("Show Normal Camera", camStyle))
                {
                    m_victoryCam.gameObject.SetActive(false);
                    m_cam.gameObject.SetActive(true);

                    // Ally chars
                    Transform allyChars = m_loadedModel.transform.Find("HEX/ally");
                    if(allyChars != null)
                    {
                        allyChars.gameObject.SetActive(true);
                    }

                    // Enemy chars
                    Transform enemyChars = m_loadedModel.transform.Find("HEX/enemy");
                    if(enemyChars != null)
                    {
                        enemyChars.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
