/*
 * Debug viewer that fetches unit ids from the server, loads one unit model at a time by id, and
 * lets the user step through ids, spin the model and fire animator triggers from an immediate-mode
 * GUI. Start fills the id lists and loads the first id. Every later load also goes through
 * LoadModel, which instantiates the model and then runs CheckModelObjects, ValidateAnimations and
 * FocusCam in that order. Their results go into fields that OnGUI reads each frame. Ids below
 * 10000 are checked against GirlAnimations, others against VehicleAnimations.
 */
using SimpleJSON;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalletix
{
	/// <summary>
	/// Holds the state for the single loaded model; m_currentIdIndex links the text field, the
	/// arrow buttons and the per-id choices made in ValidateAnimations and DisplayAnimationInfo.
	/// </summary>
	public class ModelLoader : MonoBehaviour
	{
		[SerializeField]
		private Color m_colorDefault;
		[SerializeField]
		private Color m_colorGood;
		[SerializeField]
		private Color m_colorBad;
		/// <summary>
		/// Inspector ids that AddExtraIds merges into m_allIds.
		/// </summary>
		[SerializeField]
		private uint[] m_extraIds;
		/// <summary>
		/// FocusCam sets orthographicSize and position on this camera; orthographicSize only
		/// affects an orthographic camera.
		/// </summary>
		[SerializeField]
		private Camera m_cam;

		/// <summary>
		/// The one live instance; LoadModel destroys it before creating the next, and Update, OnGUI
		/// and FocusCam skip their work while it is null.
		/// </summary>
		private GameObject m_loadedModel;
		/// <summary>
		/// Shown in the info panel; set to 0 when the old model is destroyed and set to the id only
		/// after a load succeeds.
		/// </summary>
		private uint m_loadedModelId;
		/// <summary>
		/// Kept ascending with no duplicates as Start builds it, so stepping one index moves to the
		/// neighbouring id.
		/// </summary>
		private List<uint> m_allIds;
		/// <summary>
		/// Ids whose Attack0 trigger gets the "Animation Check" label and starts
		/// CheckAttackAnimationEnding.
		/// </summary>
		private List<uint> m_animationTriggerIds;
		/// <summary>
		/// Smallest and largest server id; the arrow buttons use them to wrap when the typed id
		/// lies outside the list's range.
		/// </summary>
		private uint m_min;
		private uint m_max;
		/// <summary>
		/// Set only when at least one id arrived; until then Update and OnGUI do nothing.
		/// </summary>
		private bool m_idsLoaded;
		/// <summary>
		/// Index into m_allIds of the model shown; it starts at 0, so Start loads the smallest id.
		/// </summary>
		private int m_currentIdIndex;
		/// <summary>
		/// Result of ValidateAnimations; chooses between trigger buttons and the mismatch lists in
		/// DisplayAnimationInfo.
		/// </summary>
		private bool m_animationsAvailable;
		/// <summary>
		/// Filled by ValidateAnimations with the names found on only one side of the comparison.
		/// </summary>
		private string[] m_nonDefinedAnimations;
		private string[] m_missingAnimations;
		/// <summary>
		/// True when the model has no Hips object; the root then stands in for m_hips, the info
		/// panel hides hips and finger base, and the Attack0 scale check exits at once.
		/// </summary>
		private bool m_isHeiki;
		/// <summary>
		/// True when the first attack object name was not found and Arms00_1 was searched instead.
		/// </summary>
		private bool m_usedBackup;
		private GameObject m_hips;
		private GameObject m_attackObj;
		private GameObject m_fingerBase;
		/// <summary>
		/// Drag rotation scales the mouse X delta by 500 and deltaTime, so a 0.1 axis value over a
		/// 1/60 s frame turns about 0.83 degrees; auto-rotation turns 50 degrees per second.
		/// </summary>
		private float m_hRotationSpeed = 500.0f;
		private float m_hAutoRotationSpeed = 50.0f;

		/// <summary>
		/// Raw text field contents; every use checks IsNumeric before parsing.
		/// </summary>
		private string m_selectedModelId = "0";

		/// <summary>
		/// Auto-rotation runs until the first mouse drag and is switched back on by each new load.
		/// </summary>
		private bool m_rotateModel = true;

		/// <summary>
		/// Adds all extra model ids to the list
		/// </summary>
		[ContextMenu("Add extra ids")]
		public void AddExtraIds()
		{
			// Runs from the component's context menu and needs Start to have created m_allIds. Ids
			// already present are skipped; new ones are appended after the server ids rather than
			// placed in order, and m_min/m_max stay unchanged.
			if (m_extraIds != null && m_extraIds.Length > 0)
			{
				for (int i = 0; i < m_extraIds.Length; i++)
				{
					if (!m_allIds.Contains(m_extraIds[i]))
					{
						m_allIds.Add(m_extraIds[i]);
					}
				}
			}
		}

		/// <summary>
		/// Trigger names expected on models with ids below 10000; ValidateAnimations compares these
		/// names as strings with the animator parameters, and DisplayAnimationInfo turns names back
		/// into members with Enum.Parse.
		/// </summary>
		private enum GirlAnimations
		{
			Wait,
			Death,
			PostureSpecial,
			PostureAtk,
			MoveWave,
			Win,
			PostureDef,
			ChargeAtk,
			BombThrow,
			Magic,
			Attack0,
			Damage,
			Escape0,
			Escape1,
			MoveAtk,
			Backstep,
		}
		private enum VehicleAnimations
		{
			Wait,
			Damage,
			Attack0,
			@break,
		}

		// Use this for initialization
		private IEnumerator Start()
		{
			// Empty arrays rather than null, so the Length checks in DisplayAnimationInfo always
			// have an array.
			m_nonDefinedAnimations = new string[0];
			m_missingAnimations = new string[0];

			LoadWaitDlgManager.LoadStart( true, 0.5f );

			// Both lists are requested in one call; the enumerator's final Current is read as the
			// JSON response, keyed by each request name.
			IEnumerator _object = ServerData.GetData( new string[] { "GetAllUnitIds", "GetAllUnitIdsAnimationTrigger" }, string.Empty );
			yield return _object;

			LoadWaitDlgManager.LoadEnd();

			// A null result ends Start with m_idsLoaded still false, so the GUI stays hidden.
			if (_object.Current == null)
			{
				yield break;
			}

			JSONNode node = (JSONNode)_object.Current;

			m_allIds = new List<uint>();
			m_animationTriggerIds = new List<uint>();
			// Min starts at the largest uint and max at 0, so the first id read replaces both.
			m_min = uint.MaxValue;
			m_max = 0;

			if (node != null && node.Count > 0)
			{
				if (node[ "GetAllUnitIds" ].Count > 0)
				{
					// Insertion sort: each new id goes before the first larger element, or is
					// appended when none is larger. Example: reading 5, 2, 9 gives [5], then
					// [2,5], then [2,5,9]; a repeated id fails the Contains check and is skipped.
					for (int i = 0; i < node[ "GetAllUnitIds" ].Count; i++)
					{
						uint item = node[ "GetAllUnitIds" ][ i ].AsUInt;
						if (!m_allIds.Contains( item ))
						{
							if (m_allIds.Count == 0)
							{
								m_allIds.Add( item );
							}
							else
							{
								for (int j = 0; j < m_allIds.Count; j++)
								{
									if (item < m_allIds[ j ])
									{
										if (j == m_allIds.Count - 1)
										{
											m_allIds.Insert( j, item );
										}
										else
										{
											m_allIds.Insert( j, item );
										}

										break;
									}
									else if (j == m_allIds.Count - 1)
									{
										m_allIds.Add( item );
										break;
									}
								}
							}
							// Bounds are updated only for ids actually added.
							if (item < m_min)
							{
								m_min = item;
							}
							if (item > m_max)
							{
								m_max = item;
							}
						}
					}
				}

				if (node[ "GetAllUnitIdsAnimationTrigger" ].Count > 0)
				{
					// Trigger ids are kept as received, without sorting or removing duplicates;
					// only Contains is used on them.
					for (int i = 0; i < node[ "GetAllUnitIdsAnimationTrigger" ].Count; i++)
					{
						m_animationTriggerIds.Add( node[ "GetAllUnitIdsAnimationTrigger" ][ i ].AsUInt );
					}
				}
			}
			// With an empty list nothing loads and the viewer stays hidden.
			if (m_allIds.Count > 0)
			{
				m_idsLoaded = true;
				m_selectedModelId = m_allIds[ m_currentIdIndex ].ToString();
				LoadModel( m_allIds[ m_currentIdIndex ] );
			}
			yield break;
		}

		/// <summary>
		/// Perform our standard checks for issue scenarios
		/// </summary>
		private void CheckModelObjects()
		{
			// Called after each instantiation. A model without a Hips child counts as Heiki and
			// searches Arms01, otherwise Arms01_1 is searched; Arms00_1 is the fallback in both
			// branches.
			m_usedBackup = false;
			m_hips = GameObjectEx.FindDeep( m_loadedModel, "Hips", false );

			if (m_hips == null)
			{
				m_isHeiki = true;
				m_hips = m_loadedModel;

				// Heiki
				m_attackObj = GameObjectEx.FindDeep( m_loadedModel, "Arms01", false );

				if (m_attackObj == null)
				{
					m_usedBackup = true;
					m_attackObj = GameObjectEx.FindDeep( m_loadedModel, "Arms00_1", false );
				}
			}
			else
			{
				m_isHeiki = false;
				m_attackObj = GameObjectEx.FindDeep( m_loadedModel, "Arms01_1", false );

				// Searched only in the non-Heiki branch; the Heiki branch leaves m_fingerBase as
				// it was, and the info panel does not show it for Heiki models.
				m_fingerBase = GameObjectEx.FindDeep( m_loadedModel, "R_FingerBase", false );

				if (m_attackObj == null)
				{
					m_usedBackup = true;
					m_attackObj = GameObjectEx.FindDeep( m_loadedModel, "Arms00_1", false );
				}
			}
		}

		// Update is called once per frame
		private void Update()
		{
			// Holding the left button drags the model and turns auto-rotation off until the next
			// LoadModel sets m_rotateModel again.
			if (m_idsLoaded && m_loadedModel != null)
			{
				if (Input.GetMouseButton( 0 ))
				{
					CheckHRotation();
					CheckVRotation();
					m_rotateModel = false;
				}
				else
				{
					if (m_rotateModel)
					{
						AutoRotate();
					}
				}
			}
		}

		/// <summary>
		/// Check to see if we should rotate the model horizontally
		/// </summary>
		private void CheckHRotation()
		{
			// Turns about the local up axis, opposite in sign to the horizontal mouse delta.
			m_loadedModel.transform.Rotate(Vector3.up * -Input.GetAxis("Mouse X") * m_hRotationSpeed * Time.deltaTime);
		}

		/// <summary>
		/// Auto Rotate the model
		/// </summary>
		private void AutoRotate()
		{
			// Positive angle every frame: at 50 degrees per second a full turn takes 7.2 seconds.
			m_loadedModel.transform.Rotate(Vector3.up * m_hAutoRotationSpeed * Time.deltaTime);
		}

		/// <summary>
		/// Check to see if we should rotate the model vertically
		/// </summary>
		private void CheckVRotation()
		{

		}

		/// <summary>
		/// Loads the model using the modelId
		/// </summary>
		/// <param name="modelId"></param>
		public void LoadModel(uint modelId)
		{
			// Syncs the index to the requested id before the coroutine starts; IndexOf gives -1
			// for an unlisted id, and every caller shown passes an id taken from or checked
			// against m_allIds.
			m_currentIdIndex = m_allIds.IndexOf( modelId );
			StartCoroutine( LoadModel( modelId, Vector3.zero, Quaternion.identity ) );
		}
		private IEnumerator LoadModel(uint modelId, Vector3 loc, Quaternion rot)
		{
			// Cleared first so a failed load leaves the trigger buttons off; auto-rotation
			// restarts for every load.
			m_animationsAvailable = false;
			m_rotateModel = true;

			if (m_loadedModel != null)
			{
				Destroy( m_loadedModel );
				m_loadedModelId = 0;
			}

			LoadWaitDlgManager.LoadStart( true, 0.5f );

			ResourceManager res = new ResourceManager();

			// Ids below 10000 get a "_Set0" suffix; D3 pads to at least three digits, so 7 becomes
			// "007_Set0" and 10012 stays "10012".
			if (modelId < 10000)
			{
				res.LoadResourceAsync( "sdmodel", modelId.ToString( "D3" ) + "_Set0", modelId, true, false, false );
			}
			else
			{
				res.LoadResourceAsync( "sdmodel", modelId.ToString( "D3" ), modelId, true, false, false );
			}

			// Polls once per frame until the async load finishes.
			while (res.IsLoading())
			{
				yield return null;
			}

			// The template is taken before the resource manager is released and finalised; a null
			// template ends the load with no model shown.
			GameObject modelTemplate = res.UpdateAssetResource();

			res.ReleaseResource();
			res.Finalization();

			LoadWaitDlgManager.LoadEnd();

			if (modelTemplate == null)
			{
				yield break;
			}

			m_loadedModelId = modelId;

			m_loadedModel = Instantiate( modelTemplate, loc, rot ) as GameObject;
			// Tilts the instance 20 degrees about the left axis before any spin is applied.
			m_loadedModel.transform.Rotate(Vector3.left * 20.0f);

			GameObjectEx.SetLayerRecursively( m_loadedModel, "Unit3D" );

			// The first renderer's material gets the Unlit/Texture shader, and every other
			// renderer is then given that renderer's shared material, so all parts draw with one
			// unlit material. Reading .material gives the first renderer its own instance, which
			// then becomes the shared one.
			Renderer[] ren = m_loadedModel.GetComponentsInChildren<Renderer>();

			for (int i = 0; i < ren.Length; i++)
			{
				if (i == 0)
				{
					ren[ i ].material.shader = Shader.Find( "Unlit/Texture" );
				}
				else
				{
					ren[ i ].sharedMaterial = ren[ 0 ].sharedMaterial;
				}
			}

			// Order matters: ValidateAnimations reads the new model and m_currentIdIndex, and
			// FocusCam frames the renderers of the new instance.
			CheckModelObjects();
			m_animationsAvailable = ValidateAnimations( out m_nonDefinedAnimations, out m_missingAnimations );
			FocusCam();
			yield break;
		}

		/// <summary>
		/// Focus the cam on the unit
		/// </summary>
		private void FocusCam()
		{
			if (m_loadedModel == null)
			{
				return;
			}
			Renderer[] renderers = m_loadedModel.GetComponentsInChildren<Renderer>();

			if (renderers == null || renderers.Length == 0)
			{
				return;
			}

			// The union of all renderer bounds gives the framing. Orthographic size is half the
			// view height, so 1.1 times the model height makes the model fill about 45% of the
			// view. Example: bounds 2 units tall centred at y 1 give size 2.2 and a camera at (0,
			// 1, -10).
			Bounds b = renderers[0].bounds;
			for (int i = 1; i < renderers.Length; i++)
			{
				b.Encapsulate( renderers[ i ].bounds );
			}

			m_cam.orthographicSize = b.size.y * 1.1f;
			m_cam.transform.position = new Vector3( 0, b.center.y, -10f );
		}

		// Draw our text
		void OnGUI()
		{
			// Nothing is drawn until Start has loaded at least one id.
			if (!m_idsLoaded)
			{
				return;
			}

			DisplayUnitSelection();

			DisplayUnitInfo();

			DisplayAnimationInfo();
		}

		/// <summary>
		/// Displays the unit selection controls
		/// </summary>
		private void DisplayUnitSelection()
		{
			GUIStyleState gray = new GUIStyleState();
			gray.textColor = m_colorDefault;
			GUIStyleState red = new GUIStyleState();
			red.textColor = m_colorBad;
			GUIStyleState green = new GUIStyleState();
			green.textColor = m_colorGood;

			GUIStyle defStyle = new GUIStyle();
			defStyle.normal = gray;
			defStyle.fontSize = 40;

			GUIStyle redStyle = new GUIStyle();
			redStyle.normal = red;
			redStyle.fontSize = 40;

			GUIStyle greenStyle = new GUIStyle();
			greenStyle.normal = green;
			greenStyle.fontSize = 40;

			GUIStyle buttonStyle = new GUIStyle();
			buttonStyle.fontSize = 60;

			GUIStyle horizontalAlignment = new GUIStyle();
			horizontalAlignment.alignment = TextAnchor.MiddleCenter;

			GUILayout.BeginHorizontal( horizontalAlignment );

			if (GUILayout.Button( "<", buttonStyle ))
			{
				DecreaseSelectedModelId();
			}

			// Free text; a typed id is only loaded through the Load Model button, once it is all
			// digits and listed in m_allIds.
			m_selectedModelId = GUILayout.TextField( m_selectedModelId, defStyle );

			if (GUILayout.Button( ">", buttonStyle ))
			{
				IncreaseSelectedModelId();
			}

			GUILayout.EndHorizontal();

			// The green button appears only for a listed id; otherwise a red label takes its
			// place.
			if (IsNumeric( m_selectedModelId ))
			{
				uint selectedId = uint.Parse( m_selectedModelId );
				if (m_allIds.Contains( selectedId ))
				{
					if (GUILayout.Button( "Load Model", greenStyle ))
					{
						LoadModel( uint.Parse( m_selectedModelId ) );
					}
				}
				else
				{
					GUILayout.Label( "Load Model", redStyle );
				}
			}
			else
			{
				GUILayout.Label( "Load Model", redStyle );
			}
		}

		/// <summary>
		/// Validates if a string is completely numeric
		/// </summary>
		/// <param name="check"></param>
		/// <returns></returns>
		private bool IsNumeric(string check)
		{
			// Null and empty fail; a sign, space or any other non-digit character fails, since
			// each character must pass char.IsDigit.
			if (string.IsNullOrEmpty( check ))
			{
				return false;
			}

			foreach (char digit in check)
			{
				if (!char.IsDigit( digit ))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Increases the selected model to the next id
		/// </summary>
		private void IncreaseSelectedModelId()
		{
			// Steps from whatever is typed. A listed id moves to the next index, an id above m_max
			// wraps to the first, and an unlisted id inside the range walks upward to the nearest
			// listed id. Example with [2,5,9]: typed 5 gives 9, typed 6 gives 9, typed 12 gives 2,
			// and typed 9 passes the end and wraps to 2.
			if (IsNumeric( m_selectedModelId ))
			{
				uint selectedModelId = uint.Parse( m_selectedModelId );
				if (m_allIds.Contains( selectedModelId ))
				{
					m_currentIdIndex = m_allIds.IndexOf( selectedModelId );
					m_currentIdIndex++;
				}
				else if (selectedModelId > m_max)
				{
					m_currentIdIndex = 0;
				}
				else
				{
					while (!m_allIds.Contains( selectedModelId ))
					{
						selectedModelId++;
					}
					m_currentIdIndex = m_allIds.IndexOf( selectedModelId );
				}
			}
			else
			{
				// Non-numeric text steps from the last index used.
				m_currentIdIndex++;
			}

			// Only the end needs checking, because every branch leaves the index at most one past
			// the last element.
			if (m_currentIdIndex == m_allIds.Count)
			{
				m_currentIdIndex = 0;
			}

			// Writes the chosen id back into the text field and loads it; LoadModel sets the same
			// index again.
			m_selectedModelId = m_allIds[ m_currentIdIndex ].ToString();
			LoadModel( m_allIds[ m_currentIdIndex ] );
		}

		/// <summary>
		/// Decreased the selected model to the next id
		/// </summary>
		private void DecreaseSelectedModelId()
		{
			// Mirror of IncreaseSelectedModelId. Example with [2,5,9]: typed 5 gives 2, typed 6
			// walks down to 5, typed 1 is below m_min and wraps to 9, and typed 2 steps below
			// index 0 and wraps to 9.
			if (IsNumeric( m_selectedModelId ))
			{
				uint selectedModelId = uint.Parse( m_selectedModelId );
				if (m_allIds.Contains( selectedModelId ))
				{
					m_currentIdIndex = m_allIds.IndexOf( selectedModelId );
					m_currentIdIndex--;
				}
				else if (selectedModelId < m_min)
				{
					m_currentIdIndex = m_allIds.Count - 1;
				}
				else
				{
					while (!m_allIds.Contains( selectedModelId ))
					{
						selectedModelId--;
					}
					m_currentIdIndex = m_allIds.IndexOf( selectedModelId );
				}
			}
			else
			{
				m_currentIdIndex--;
			}

			if (m_currentIdIndex < 0)
			{
				m_currentIdIndex = m_allIds.Count - 1;
			}

			m_selectedModelId = m_allIds[ m_currentIdIndex ].ToString();
			LoadModel( m_allIds[ m_currentIdIndex ] );
		}

		/// <summary>
		/// Displays logging about the unit
		/// </summary>
		private void DisplayUnitInfo()
		{
			if (m_loadedModel != null)
			{
				GUIStyleState gray = new GUIStyleState();
				gray.textColor = m_colorDefault;
				GUIStyleState red = new GUIStyleState();
				red.textColor = m_colorBad;
				GUIStyleState green = new GUIStyleState();
				green.textColor = m_colorGood;

				GUIStyle defStyle = new GUIStyle();
				defStyle.normal = gray;
				defStyle.fontSize = 30;

				GUIStyle redStyle = new GUIStyle();
				redStyle.normal = red;
				redStyle.fontSize = 30;

				GUIStyle greenStyle = new GUIStyle();
				greenStyle.normal = green;
				greenStyle.fontSize = 30;

				// The position shown is 1-based: index 0 of three ids shows "(1/3)".
				GUILayout.Label( "Model Id: " + m_loadedModelId + " (" + (m_currentIdIndex + 1) + "/" + m_allIds.Count + ")", defStyle);
				GUILayout.Label( "Is Heiki: " + m_isHeiki, defStyle );
				// A missing attack object is shown in red, a found one in green with its name.
				if (m_attackObj == null)
				{
					GUILayout.Label( "Attack Object: null, Used Backup: " + m_usedBackup, redStyle );
				}
				else
				{
					GUILayout.Label( "Attack Object: " + m_attackObj.name + ", Used Backup: " + m_usedBackup, greenStyle );
				}

				// Hips and finger base are shown only for non-Heiki models, since for Heiki m_hips
				// is the root itself.
				if (!m_isHeiki)
				{
					if (m_hips == null)
					{
						GUILayout.Label( "Hips Object: null", redStyle );
					}
					else
					{
						GUILayout.Label( "Hips Object: " + m_hips.name, greenStyle );
					}

					if (m_fingerBase == null)
					{
						GUILayout.Label( "Fingerbase Object: null", redStyle );
					}
					else
					{
						GUILayout.Label( "Fingerbase Object: " + m_fingerBase.name, greenStyle );
					}
				}
			}
		}
		/// <summary>
		/// Display animation information about the model we're checking
		/// </summary>
		private void DisplayAnimationInfo()
		{
			if (m_loadedModel == null)
			{
				return;
			}

			GUIStyleState gray = new GUIStyleState();
			gray.textColor = m_colorDefault;
			GUIStyleState red = new GUIStyleState();
			red.textColor = m_colorBad;
			GUIStyleState green = new GUIStyleState();
			green.textColor = m_colorGood;

			GUIStyle defStyle = new GUIStyle();
			defStyle.normal = gray;
			defStyle.fontSize = 40;

			GUIStyle redStyle = new GUIStyle();
			redStyle.normal = red;
			redStyle.fontSize = 40;

			GUIStyle greenStyle = new GUIStyle();
			greenStyle.normal = green;
			greenStyle.fontSize = 40;

			// If the animations are well defined then we can continue
			if (m_animationsAvailable)
			{
				Animator modelAnimator = m_loadedModel.GetComponent<Animator>();

				if (modelAnimator == null)
				{
					GUILayout.Label( "No animator found!", redStyle );
				}
				else
				{
					// Only layer 0 is inspected.
					AnimatorClipInfo[] clipInfos = modelAnimator.GetCurrentAnimatorClipInfo( 0 );
					string currentClip = string.Empty;

					// Returns early when clip info is missing or ambiguous, because the transition
					// check below needs exactly one current clip name.
					if (clipInfos == null || clipInfos.Length == 0)
					{
						GUILayout.Label( "No current clip info available", redStyle );
						return;
					}
					else if (clipInfos.Length == 1)
					{
						currentClip = clipInfos[ 0 ].clip.name;
						GUILayout.Label( "Current clip: " + currentClip, defStyle );
					}
					else
					{
						GUILayout.Label( "Multiple clips found:", redStyle );
						foreach (AnimatorClipInfo info in clipInfos)
						{
							GUILayout.Label( "Clip: " + info.clip.name, defStyle );
						}
						return;
					}

					AnimatorControllerParameter[] parameters = modelAnimator.parameters;

					if (parameters == null || parameters.Length == 0)
					{
						GUILayout.Label( "No animation parameteres found!", redStyle );
					}
					else
					{
						foreach (AnimatorControllerParameter parameter in parameters)
						{
							string label = "Parameter: " + parameter.name + " (" + parameter.type + ")";
							// Marks the Attack0 trigger that will run the scale check, for
							// non-Heiki models in m_animationTriggerIds.
							if (parameter.name == "Attack0" && !m_isHeiki && m_animationTriggerIds.Contains( m_allIds[ m_currentIdIndex ] ))
							{
								label = "Parameter: " + parameter.name + " (" + parameter.type + ") - Animation Check";
							}

							if (parameter.type == AnimatorControllerParameterType.Trigger)
							{
								// A trigger is a green button only if the matching
								// IsAnimationAvailable table allows it from the current clip.
								// Example for a girl id: while Damage plays, Wait and PostureAtk
								// are buttons and every other trigger is a red label. The clip and
								// parameter names go through Enum.Parse, so they must be enum
								// member names.
								if ((m_allIds[ m_currentIdIndex ] < 10000 && IsAnimationAvailable( (GirlAnimations)Enum.Parse( typeof( GirlAnimations ), currentClip ),
									(GirlAnimations)Enum.Parse(typeof(GirlAnimations), parameter.name))) ||
									(m_allIds[m_currentIdIndex] >= 10000 && IsAnimationAvailable( (VehicleAnimations)Enum.Parse( typeof( VehicleAnimations ), currentClip ),
									(VehicleAnimations)Enum.Parse(typeof(VehicleAnimations), parameter.name))))
								{
									if (GUILayout.Button( label, greenStyle ))
									{
										modelAnimator.SetTrigger( parameter.name );

										// Only Attack0 on ids in m_animationTriggerIds starts the
										// scale check, which exits at once for Heiki models.
										if (parameter.name == "Attack0" && m_animationTriggerIds.Contains( m_allIds[ m_currentIdIndex ] ))
										{
											StartCoroutine( CheckAttackAnimationEnding() );
										}
									}
								}
								else
								{
									GUILayout.Label( label, redStyle );
								}
							}
							else
							{
								// Non-trigger parameters are shown in red, with a warning in place
								// of the "Parameter: " prefix.
								GUILayout.Label( "Parameter: NON-TRIGGER! " + label.Substring("Parameter: ".Length), redStyle );
							}
						}
					}
				}
			}
			// Otherwise display the animations we are missing or pointless ones
			else
			{
				// Shown when validation failed: lists both directions of the name mismatch, with
				// "---" for an empty side.
				GUILayout.Label( "Animations on model but NOT in code:", redStyle );
				if (m_nonDefinedAnimations.Length > 0)
				{
					foreach (string animation in m_nonDefinedAnimations)
					{
						GUILayout.Label( animation, defStyle );
					}
				}
				else
				{
					GUILayout.Label( "---", defStyle );
				}

				GUILayout.Label( "Animations in code that are MISSING on the model:", redStyle );
				if (m_missingAnimations.Length > 0)
				{
					foreach (string animation in m_missingAnimations)
					{
						GUILayout.Label( animation, defStyle );
					}
				}
				else
				{
					GUILayout.Label( "---", defStyle );
				}
			}
		}

		/// <summary>
		/// Checks to see if the scale of the spear object ever changes. This means the animation played correctly.
		/// </summary>
		/// <returns></returns>
		private IEnumerator CheckAttackAnimationEnding()
		{
			if (m_isHeiki)
			{
				yield break;
			}

			// Watches the attack object for up to 3 seconds of frame time; an x scale above 1.5
			// within that time counts as success, otherwise the failure dialog opens.
			float checkTimer = 3.0f;

			while (checkTimer > 0)
			{
				checkTimer -= Time.deltaTime;

				if (m_attackObj.transform.localScale.x > 1.5f)
				{
					ConfirmationDlg.OpenConfirmationCheckDlg( "Animation ran normal" );
					// Waits for the dialog to be confirmed or cancelled before closing it, so the
					// coroutine lasts as long as the dialog.
					while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
					{
						yield return null;
					}
					ConfirmationDlg.CloseConfirmationCheckDlg();
					yield break;
				}

				yield return null;
			}

			ConfirmationDlg.OpenConfirmationCheckDlg( "Animation FAILED!\nScale is not being set in animation" );
			while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}
			ConfirmationDlg.CloseConfirmationCheckDlg();
			yield break;
		}

		/// <summary>
		/// Validates the animations used by the model against our internal animation enum lists
		/// </summary>
		/// <param name="nonDefinedAnimations">Not currently used in code but possibly used on model</param>
		/// <param name="missingAnimations">Are used in code but aren't part of the model</param>
		/// <returns></returns>
		private bool ValidateAnimations(out string[] nonDefinedAnimations, out string[] missingAnimations)
		{
			// Compares the enum names for the current id's range with the animator's parameter
			// names, not its clips. Returns true only when the two sets match exactly; otherwise
			// the out arrays hold the differences.
			if (m_loadedModel == null)
			{
				nonDefinedAnimations = new string[0];
				missingAnimations = new string[0];
				return false;
			}
			List<string> animationsInCode = new List<string>();

			// Add in our animations based on the model id
			if (m_allIds[m_currentIdIndex] < 10000)
			{
				// Boxed enum values give their member names through ToString.
				foreach (object obj in Enum.GetValues( typeof( GirlAnimations ) ))
				{
					animationsInCode.Add( obj.ToString() );
				}
			}
			else
			{
				foreach (object obj in Enum.GetValues( typeof( VehicleAnimations ) ))
				{
					animationsInCode.Add( obj.ToString() );
				}
			}

			List<string> foundAnimations = new List<string>();

			Animator modelAnimator = m_loadedModel.GetComponent<Animator>();
			if (modelAnimator != null)
			{
				AnimatorControllerParameter[] parameters = modelAnimator.parameters;
				if (parameters != null && parameters.Length > 0)
				{
					foreach (AnimatorControllerParameter parameter in parameters)
					{
						foundAnimations.Add( parameter.name );
					}
				}
			}

			// With no animator or no parameters, every expected name is reported missing; for a
			// vehicle id that is Wait, Damage, Attack0 and break.
			if (foundAnimations.Count == 0)
			{
				nonDefinedAnimations = new string[0];
				missingAnimations = animationsInCode.ToArray();
				return false;
			}
			else
			{
				List<string> nonDefined = new List<string>();
				List<string> missing = new List<string>();

				// Example: a girl model lacking Backstep but carrying an extra "Jump" parameter
				// yields missing [Backstep] and non-defined [Jump].
				foreach (string code in animationsInCode)
				{
					if (!foundAnimations.Contains( code ))
					{
						missing.Add( code );
					}
				}

				foreach (string found in foundAnimations)
				{
					if (!animationsInCode.Contains( found ))
					{
						nonDefined.Add( found );
					}
				}

				if (nonDefined.Count > 0 || missing.Count > 0)
				{
					nonDefinedAnimations = nonDefined.ToArray();
					missingAnimations = missing.ToArray();
					return false;
				}
				nonDefinedAnimations = new string[0];
				missingAnimations = new string[0];
				return true;
			}
		}

		/// <summary>
		/// Checks to see if a animation trigger is available based on current animations
		/// </summary>
		/// <param name="current"></param>
		/// <param name="check"></param>
		/// <returns></returns>
		private bool IsAnimationAvailable(GirlAnimations current, GirlAnimations check)
		{
			// Transition table: returns true when trigger check may fire while clip current plays.
			// Death, MoveWave, BombThrow, Magic and Backstep allow only PostureAtk; Wait,
			// PostureAtk and PostureDef reach several triggers. A clip with no case, such as
			// PostureSpecial, allows nothing.
			switch (current)
			{
				// Defualt
				case GirlAnimations.Death:
				case GirlAnimations.MoveWave:
				case GirlAnimations.BombThrow:
				case GirlAnimations.Magic:
				case GirlAnimations.Backstep:
					if (check == GirlAnimations.PostureAtk)
					{
						return true;
					}
					break;
				// Specific
				case GirlAnimations.Escape0:
				case GirlAnimations.Escape1:
					if (check == GirlAnimations.PostureDef || check == GirlAnimations.PostureAtk)
					{
						return true;
					}
					break;
				case GirlAnimations.Attack0:
					if (check == GirlAnimations.Backstep || check == GirlAnimations.PostureAtk)
					{
						return true;
					}
					break;
				case GirlAnimations.ChargeAtk:
					if (check == GirlAnimations.MoveAtk)
					{
						return true;
					}
					break;
				case GirlAnimations.Damage:
					if (check == GirlAnimations.Wait || check == GirlAnimations.PostureAtk)
					{
						return true;
					}
					break;
				case GirlAnimations.MoveAtk:
					if (check == GirlAnimations.Attack0)
					{
						return true;
					}
					break;
				case GirlAnimations.PostureAtk:
					if (check == GirlAnimations.Win ||
						check == GirlAnimations.MoveWave ||
						check == GirlAnimations.Wait ||
						check == GirlAnimations.Death ||
						check == GirlAnimations.PostureDef ||
						check == GirlAnimations.ChargeAtk ||
						check == GirlAnimations.BombThrow ||
						check == GirlAnimations.Magic ||
						check == GirlAnimations.Attack0)
					{
						return true;
					}
					break;
				case GirlAnimations.PostureDef:
					if (check == GirlAnimations.Damage ||
						check == GirlAnimations.PostureAtk ||
						check == GirlAnimations.Escape0 ||
						check == GirlAnimations.Escape1)
					{
						return true;
					}
					break;
				case GirlAnimations.Wait:
					if (check == GirlAnimations.Death ||
						check == GirlAnimations.PostureSpecial ||
						check == GirlAnimations.PostureAtk ||
						check == GirlAnimations.MoveWave ||
						check == GirlAnimations.Win)
					{
						return true;
					}
					break;
				case GirlAnimations.Win:
					if (check == GirlAnimations.Wait)
					{
						return true;
					}
					break;
			}

			return false;
		}
		/// <summary>
		/// Checks to see if a animation trigger is available based on current animations
		/// </summary>
		/// <param name="current"></param>
		/// <param name="check"></param>
		/// <returns></returns>
		private bool IsAnimationAvailable(VehicleAnimations current, VehicleAnimations check)
		{
			// Wait may go to break, Damage or Attack0; Attack0 and Damage may only return to Wait;
			// break has no case, so it allows no trigger.
			switch (current)
			{
				case VehicleAnimations.Attack0:
				case VehicleAnimations.Damage:
					if (check == VehicleAnimations.Wait)
					{
						return true;
					}
					break;
				case VehicleAnimations.Wait:
					if (check == VehicleAnimations.@break ||
						check == VehicleAnimations.Damage ||
						check == VehicleAnimations.Attack0)
					{
						return true;
					}
					break;

			}
			return false;
		}
	}
}
