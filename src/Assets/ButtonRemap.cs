/*
 * Lets the player rebind keyboard and mouse keys for the "InGame" actions of one Rewired player,
 * with one UI row for each bindable action direction. InitializeUI builds the rows once per
 * language, and RedrawUI fills each row with its current binding and wires up its click. A click
 * starts two InputMappers after a short delay, one listening on the keyboard map and one on the
 * mouse map. The first captured input stops both mappers: OnInputMapped removes a leftover binding
 * in the other map and redraws, and OnStopped restores the menu. StateEnter subscribes the mapper
 * events and StateExit removes them and saves the maps, so those two must stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.Data;
using TMPro;
using UnityEngine;

public class ButtonRemap : MonoBehaviour, IState
{
	private const String MAP_CATEGORY = "Default";
	private const String ACTION_CATEGRORY = "InGame";
	private const String LAYOUT = "Default";
	private const String UI_CATEGORY = "Menu";
	public  UIPanel             Panel;
	public  UIButton            ButtonPrefab;
	public  Transform           Root;

	public  GameObject OverlayRoot;
	public  TextMeshProUGUI OverlayTitle;

	private InputMapper         inputMapper_keyboard = new InputMapper();
	private InputMapper         inputMapper_mouse    = new InputMapper();
	/// <summary>
	/// The binding the current listen replaces, set on click. A null ControllerMap means neither
	/// the keyboard map nor the mouse map held the clicked id.
	/// </summary>
	private TargetMapping       _replaceTargetMapping;
	private List<Row>           rows                     = new List<Row>();
	/// <summary>
	/// The frame on which StateUpdate re-enables Panel; OnStopped sets it.
	/// </summary>
	private Int32               _enablePanelNextFrame;
	/// <summary>
	/// The language code the rows were last built with. StateEnter rebuilds the rows when the
	/// current language differs.
	/// </summary>
	private string              _lastLanguage;
	
	/// <summary>
	/// One UI row is an action plus the direction it binds, so an axis action appears as two rows.
	/// </summary>
	private class Row
	{
		public Rewired.InputAction Action;
		public AxisRange           ActionRange;
		public UIButton            Button;
		public string              Name;
	}
	
	private struct TargetMapping
	{
		public ControllerMap ControllerMap;
		public Int32         ActionElementMapId;
	}

	/// <summary>
	/// Looked up by index on every access rather than cached.
	/// </summary>
	public static Rewired.Player KeyboardPlayer
	{
		get
		{
			return ReInput.players.GetPlayer(4);					
		}
	}

	public Int32 Priority
	{
		get { return 40; }
	}

	public Boolean IsActiveDuringState(EGameState state, Boolean isAllreadyActive)
	{
		return state == EGameState.ButtonRemap || state == EGameState.IngameButtonRemap;
	}

	public void Init()
	{
		// If Rewired is not ready, no options are set and no rows are built.
		if (ReInput.isReady == false)
		{
			return;
		}
		
		// Only keys and buttons are accepted, not axes. Mouse X and Y motion is ignored, so moving
		// the mouse while listening binds nothing, and a conflicting binding within this player is
		// replaced. Both mappers share this one options instance.
		InputMapper.Options mapperOptions = new InputMapper.Options()
		                                    {
			                                    timeout                              = 0.0f,
			                                    allowAxes                            = false,
			                                    allowButtons                         = true,
			                                    checkForConflicts                    = true,
			                                    ignoreMouseXAxis                     = true,
			                                    ignoreMouseYAxis                     = true,
			                                    isElementAllowedCallback             = OnIsElementAllowed,
			                                    allowKeyboardKeysWithModifiers       = false,
			                                    checkForConflictsWithSelf            = true,
			                                    defaultActionWhenConflictFound       = InputMapper.ConflictResponse.Replace,
			                                    allowButtonsOnFullAxisAssignment     = false,
			                                    allowKeyboardModifierKeyAsPrimary    = true,
			                                    holdDurationToMapKeyboardModifierKeyAsPrimary = 0.0f,
			                                    checkForConflictsWithAllPlayers              = false, // explicitly disables cross player conflicts, strange...
		                                    };

		inputMapper_keyboard.options = mapperOptions;
		inputMapper_mouse.options    = mapperOptions;
		
		InitializeUI();
	}

	/// <summary>
	/// Compares the player's current keyboard and mouse maps with the defaults by their JSON text.
	/// The user map and its JSON must be taken before LoadDefaultMaps replaces the map, and AddMap
	/// must put the user map back afterwards; without that step, checking would reset the player's
	/// bindings. A single differing map makes the result false.
	/// </summary>
	public static bool AreCurrentMapsDefault() 
	{
		bool areMapsDefault = true;
		
		for (var i = 0; i < 2; i++)
		{
			var controllerType = i == 0 ? ControllerType.Keyboard : ControllerType.Mouse;
			var userControlMap = KeyboardPlayer.controllers.maps.GetMap(controllerType, 0, ButtonRemap.MAP_CATEGORY, ButtonRemap.LAYOUT);
			
			String userJsonDataString = userControlMap.ToJsonString();

			KeyboardPlayer.controllers.maps.LoadDefaultMaps(controllerType);
			
			String defaultMapJsonData = KeyboardPlayer.controllers.maps.GetMap(controllerType, 0, ButtonRemap.MAP_CATEGORY, ButtonRemap.LAYOUT).ToJsonString();

			areMapsDefault &= userJsonDataString == defaultMapJsonData;	
			
			KeyboardPlayer.controllers.maps.AddMap(controllerType, 0, userControlMap);
		}

		return areMapsDefault;
	}

	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		// Handlers are added on every enter. StateExit's RemoveAllEventListeners stops them piling
		// up across visits.
		inputMapper_keyboard.InputMappedEvent += OnInputMapped;
		inputMapper_keyboard.StoppedEvent += OnStopped;
		
		inputMapper_mouse.InputMappedEvent += OnInputMapped;
		inputMapper_mouse.StoppedEvent += OnStopped;
		
		if (_lastLanguage != I2.Loc.LocalizationManager.CurrentLanguageCode)
		{
			InitializeUI();
		}
		
		RedrawUI();
		gameObject.SetActive(true);
	}


	public void StateUpdate(UIInput uiInput)
	{
		// This is an equality test, so the panel is enabled exactly on the frame after OnStopped.
		if (_enablePanelNextFrame == Time.frameCount)
		{
			Panel.Disabled = false;
		}
	}

	/// <summary>
	/// For each row, takes the first element map for the action that shows in the row's direction,
	/// searching the keyboard map before the mouse map. If there is none, the label is empty and
	/// the id stays -1.
	/// </summary>
	private void RedrawUI()
	{
		for (Int32 i = 0; i < rows.Count; ++i)
		{
			Row row    = rows[i];
			var action = rows[i].Action;
			
			String actionInputLabel = string.Empty;
			Int32 actionElementMapId = -1;

			for (var controllerTypeEnum = 0; controllerTypeEnum < 2; controllerTypeEnum++)
			{
				var controllerType = controllerTypeEnum == 0 ? ControllerType.Keyboard : ControllerType.Mouse;
			
				foreach (Rewired.ActionElementMap map in KeyboardPlayer.controllers.maps.GetMap(controllerType, 0, MAP_CATEGORY, LAYOUT).ElementMapsWithAction(action.id))
				{	
					if (map.ShowInField(row.ActionRange) == false)
					{
						continue;
					}
					
					actionInputLabel = map.elementIdentifierName;
					actionElementMapId = map.id;
					break;
				}
				
				// Skips the mouse map once the keyboard map has supplied a binding.
				if (actionElementMapId >=0)
					break;
			}

			row.Button.Label.TMPBackground.text = actionInputLabel;
			// Listeners are cleared first because RedrawUI runs again after every mapping.
			row.Button.OnButtonClick.RemoveAllListeners();
			// Copies i because the for variable is shared by all iterations, and the lambda would
			// otherwise see its final value.
			Int32 index = i;
			row.Button.OnButtonClick.AddListener(() => { OnInputFieldClicked(index, actionElementMapId); });   
		}
	}

	/// <summary>
	/// Destroys the existing rows and rebuilds them from the user-assignable actions in "InGame". A
	/// button action gets one positive row. An axis action gets a positive and a negative row,
	/// falling back to the descriptive name plus " +" or " -"; for example, "Move" becomes "Move +"
	/// and "Move -".
	/// </summary>
	private void InitializeUI()
	{
		TransformUtil.DestroyAllChildren(Root);
		rows.Clear();

		foreach (InputAction action in ReInput.mapping.ActionsInCategory(ACTION_CATEGRORY, true))
		{
			if (action.userAssignable == false)
			{
				continue;
			}

			if (action.type == InputActionType.Button)
			{
				CreateUIRow(action, AxisRange.Positive, action.descriptiveName);
			}
			else if (action.type == InputActionType.Axis)
			{
				CreateUIRow(action, AxisRange.Positive, !String.IsNullOrEmpty(action.positiveDescriptiveName) ? action.positiveDescriptiveName : (action.descriptiveName + " +"));
				CreateUIRow(action, AxisRange.Negative, !String.IsNullOrEmpty(action.negativeDescriptiveName) ? action.negativeDescriptiveName : (action.descriptiveName + " -"));
			}
		}
		
		Panel.Init();
		_lastLanguage = I2.Loc.LocalizationManager.CurrentLanguageCode;
	}

	private void CreateUIRow(InputAction action, AxisRange actionRange, String label)
	{
		// The label is looked up under "Settings/Controls/" plus the raw name. The translated text
		// is kept for the overlay title.
		UIButton button = Instantiate(ButtonPrefab, Root);
		
		String translatedLabel = I2.Loc.LocalizationManager.GetTranslation($"Settings/Controls/{label}"); 

		button.Label.TMPText.text = translatedLabel;

		rows.Add(new Row()
		         {
			         Action      = action, 
			         ActionRange = actionRange, 
			         Button      = button,
			         Name        = translatedLabel,
		         });
	}

	/// <summary>
	/// Picks whichever map holds the clicked id as the replace target, checking the keyboard map
	/// first. It then starts listening after a delay.
	/// </summary>
	private void OnInputFieldClicked(Int32 index, Int32 actionElementMapToReplaceId)
	{
		if (index < 0 || index >= rows.Count)
		{
			return;
		}

		ControllerMap keyboardMap = KeyboardPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, MAP_CATEGORY, LAYOUT);
		ControllerMap mouseMap = KeyboardPlayer.controllers.maps.GetMap(ControllerType.Mouse, 0, MAP_CATEGORY, LAYOUT);
		
		ControllerMap controllerMap;

		if (keyboardMap.ContainsElementMap(actionElementMapToReplaceId)) controllerMap = keyboardMap;
		else if (mouseMap.ContainsElementMap(actionElementMapToReplaceId)) controllerMap = mouseMap;
		else controllerMap = null;

		_replaceTargetMapping = new TargetMapping
		                        {
			                        ActionElementMapId = actionElementMapToReplaceId,
			                        ControllerMap      = controllerMap,
		                        };
		
		StartCoroutine(StartListeningDelayed(index, keyboardMap, mouseMap, actionElementMapToReplaceId));
	}

	private IEnumerator StartListeningDelayed(Int32 index, ControllerMap keyboardMap, ControllerMap mouseMap, Int32 actionElementMapToReplaceId)
	{
		// The 0.1 s wait lets the click that opened the listen pass before the mouse mapper starts
		// polling.
		yield return new WaitForSeconds(0.1f);
	
		// Both mappers target the same action and direction. Each is told to replace the element
		// with the clicked id within its own map.
		inputMapper_keyboard.Start(new InputMapper.Context()
		                           {
			                           actionId   = rows[index].Action.id,
			                           controllerMap = keyboardMap,
			                           actionRange                   = rows[index].ActionRange,
			                           actionElementMapToReplace = keyboardMap.GetElementMap(actionElementMapToReplaceId),
		                           });
		
		inputMapper_mouse.Start(new InputMapper.Context()
		                           {
			                           actionId   = rows[index].Action.id,
			                           controllerMap = mouseMap,
			                           actionRange                   = rows[index].ActionRange,
			                           actionElementMapToReplace = mouseMap.GetElementMap(actionElementMapToReplaceId),
		                           });

		// The menu maps are off while listening, so the pressed key does not also drive the menu.
		// OnStopped turns them back on.
		KeyboardPlayer.controllers.maps.SetMapsEnabled(false, UI_CATEGORY);
		Panel.Disabled = true;
		OverlayRoot.SetActive(true);
		// The title's parameter is filled with the row's translated name.
		OverlayTitle.text = I2.Loc.LocalizationManager.GetTranslation($"Settings/Controls/BindKeyTitle", a => rows[index].Name);
	}

	/// <summary>
	/// Escape cancels the listen: both mappers stop and the key is refused, so Escape can never be
	/// bound.
	/// </summary>
	private Boolean OnIsElementAllowed(ControllerPollingInfo info)
	{
		if (info.controllerType == ControllerType.Keyboard && info.keyboardKey == KeyCode.Escape)
		{
			inputMapper_keyboard.Stop();
			inputMapper_mouse.Stop();
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Both mappers stop on the first captured input, so each click makes only one binding.
	/// </summary>
	private void OnInputMapped(InputMapper.InputMappedEventData data)
	{
		inputMapper_keyboard.Stop();
		inputMapper_mouse.Stop();

		// Each mapper only replaces within its own map. When the new binding lands in the other
		// map, such as a keyboard key replaced by a mouse button, the old element is deleted here.
		if (_replaceTargetMapping.ControllerMap != null && data.actionElementMap.controllerMap != _replaceTargetMapping.ControllerMap)
		{
			_replaceTargetMapping.ControllerMap.DeleteElementMap(_replaceTargetMapping.ActionElementMapId);
		}
		
		RedrawUI();
	}

	private void OnStopped(InputMapper.StoppedEventData data)
	{
		// The panel stays disabled for the rest of this frame, and StateUpdate re-enables it on
		// the next frame.
		_enablePanelNextFrame = Time.frameCount + 1;
		OverlayRoot.SetActive(false);
		KeyboardPlayer.controllers.maps.SetMapsEnabled(true, UI_CATEGORY);
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		inputMapper_keyboard.Stop();
		inputMapper_mouse.Stop();
		
		inputMapper_keyboard.RemoveAllEventListeners();
		inputMapper_mouse.RemoveAllEventListeners();

		// Saves the remapped bindings through Rewired's user data store when leaving the screen.
		ReInput.userDataStore.Save();
		
		gameObject.SetActive(false);
	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{
	}
}
