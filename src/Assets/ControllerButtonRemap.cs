/*
 * Lets the player rebind gamepad inputs for the "InGame" actions, with one row per action and
 * several buttons per row, one for each existing binding. InitializeUI builds the rows once per
 * language. RedrawUI takes the first Rewired player that owns a joystick and fills each row's
 * buttons from that player's joystick maps, wiring each button to its map and binding id. A click
 * starts a single InputMapper on that map after a short delay. The first captured input stops it:
 * OnInputMapped redraws and OnStopped restores the menu, while StateEnter subscribes and StateExit
 * unsubscribes and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.Data;
using TMPro;
using UnityEngine;

public class ControllerButtonRemap : MonoBehaviour, IState
{
    private const String MAP_CATEGORY   = "Default";
    private const String ACTION_CATEGRORY = "InGame";
    private const String LAYOUT           = "Default";
    private const String UI_CATEGORY    = "Menu";
    public UIPanel       Panel;
    public ButtonRemapRow    ButtonPrefab;
    public Transform     Root;

    public  GameObject OverlayRoot;
    public  TextMeshProUGUI OverlayTitle;

    /// <summary>
    /// Only one mapper is needed, because each click carries the specific joystick map to listen
    /// on.
    /// </summary>
    private InputMapper       inputMapper_controller = new InputMapper();
    /// <summary>
    /// The binding being replaced. A null ControllerMap means the clicked map did not hold the id.
    /// </summary>
    private TargetMapping     _replaceTargetMapping;
    private List<Row>   rows                     = new List<Row>();
    private Int32       _enablePanelNextFrame;
    private String      _lastLanguage;

    /// <summary>
    /// One row per action; ButtonRemapRow holds its several binding buttons.
    /// </summary>
    private class Row
    {
        public AxisRange           ActionRange;
        public Rewired.InputAction Action;
        public ButtonRemapRow          Buttons;
        public string              Name;
    }

    private struct TargetMapping
    {
        public ControllerMap ControllerMap;
        public Int32         ActionElementMapId;
    }

    /// <summary>
    /// The player at index 0, used only to switch the "Menu" maps off and on while listening. The
    /// rows come from whichever player RedrawUI finds.
    /// </summary>
    public static Rewired.Player Player0
    {
        get
        {
            return ReInput.players.GetPlayer(0);
        }
    }

    public Int32 Priority
    {
        get { return 40; }
    }

    public Boolean IsActiveDuringState(EGameState state, Boolean isAllreadyActive)
    {
        return state == EGameState.ControllerButtonRemap || state == EGameState.IngameControllerButtonRemap;
    }

    public void Init()
    {
        if (ReInput.isReady == false)
        {
            return;
        }

        // Unlike the keyboard options, axes are allowed and buttons may fill a full-axis binding.
        // This matches the Full-range rows built for axis actions.
        InputMapper.Options mapperOptions = new InputMapper.Options()
                                            {
                                                timeout                              = 0.0f,
                                                allowAxes                            = true,
                                                allowButtons                         = true,
                                                checkForConflicts                    = true,
                                                ignoreMouseXAxis                     = true,
                                                ignoreMouseYAxis                     = true,
                                                isElementAllowedCallback             = OnIsElementAllowed,
                                                allowKeyboardKeysWithModifiers       = false,
                                                checkForConflictsWithSelf            = true,
                                                defaultActionWhenConflictFound       = InputMapper.ConflictResponse.Replace,
                                                allowButtonsOnFullAxisAssignment     = true,
                                                allowKeyboardModifierKeyAsPrimary    = true,
                                                holdDurationToMapKeyboardModifierKeyAsPrimary = 0.0f,
                                                checkForConflictsWithAllPlayers              = false, // explicitly disables cross player conflicts, strange...
                                            };

        inputMapper_controller.options = mapperOptions;
        
        InitializeUI();
    }

    public static bool AreCurrentMapsDefault() 
    {
        return false;
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        // Handlers are added on every enter. StateExit's RemoveAllEventListeners stops them piling
        // up.
        inputMapper_controller.InputMappedEvent += OnInputMapped;
        inputMapper_controller.StoppedEvent += OnStopped;
        
        if (_lastLanguage != I2.Loc.LocalizationManager.CurrentLanguageCode)
        {
            InitializeUI();
        }
        
        RedrawUI();
        gameObject.SetActive(true);
    }


    public void StateUpdate(UIInput uiInput)
    {
        // Uses the one-frame delay set in OnStopped.
        if (_enablePanelNextFrame == Time.frameCount)
        {
            Panel.Disabled = false;
        }
    }

    private void RedrawUI()
    {
        // The first player in InputHandler.RewiredPlayers with at least one joystick supplies the
        // maps. If no player has one, the rows are left as they are.
        Player active0Player = null;
        List<Rewired.Player> players = InputHandler.RewiredPlayers;
        for (Int32 index = 0; index < players.Count; index++)
        {
            if (players[index].controllers.joystickCount > 0)
            {
                active0Player = players[index];
                break;
            }
        }

        if (active0Player != null)
        {
            // All of that player's joystick maps in the "Default" category, searched in order.
            var controllerMaps = active0Player.controllers.maps.GetAllMapsInCategory(MAP_CATEGORY, ControllerType.Joystick);         
        
        for (Int32 i = 0; i < rows.Count; ++i)
        {
            Row row    = rows[i];
            
            // Every button is reset to "..." so slots without a binding show a placeholder.
            foreach (UIButton button in row.Buttons.Buttons)
            {
                button.Label.Text = "...";
            }

            var action = rows[i].Action;

            // Counts the filled buttons; bindings beyond the row's button count are not shown. For
            // example, with three buttons and four bindings, the fourth binding is skipped.
            Int32 buttonIndex = 0;
            
            foreach (ControllerMap map in controllerMaps)
            {
                foreach (ActionElementMap elementMap in map.ElementMapsWithAction(action.id))
                {	
                    if (elementMap.ShowInField(row.ActionRange) == false)
                    {
                        continue;
                    }
                    
                    row.Buttons.Buttons[buttonIndex].Label.Text = elementMap.elementIdentifierName;
                    row.Buttons.Buttons[buttonIndex].OnButtonClick.RemoveAllListeners();
                    
                    Int32 index = i;
                    // The row index is copied because the for variable is shared across
                    // iterations. map and elementMap are foreach variables, so each lambda
                    // captures its own.
                    row.Buttons.Buttons[buttonIndex].OnButtonClick.AddListener(() => { OnInputFieldClicked(index, map, elementMap.id); });
                    
                    buttonIndex++;
                    
                    // This break leaves only the inner loop; the check after it leaves the map
                    // loop as well.
                    if (row.Buttons.Buttons.Length <= buttonIndex)
                        break;
                }
                
                if (row.Buttons.Buttons.Length <= buttonIndex)
                    break;
            }
        }
        }
    }

    /// <summary>
    /// Builds rows as the keyboard screen does, except that an axis action gets one Full-range row
    /// under its descriptive name, not separate positive and negative rows.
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
                CreateUIRow(action, AxisRange.Full, action.descriptiveName);
            }
        }
        
        Panel.Init();
        _lastLanguage = I2.Loc.LocalizationManager.CurrentLanguageCode;
    }

    private void CreateUIRow(InputAction action, AxisRange actionRange, String label)
    {
        ButtonRemapRow buttons = Instantiate(ButtonPrefab, Root);
        
        String translatedLabel = I2.Loc.LocalizationManager.GetTranslation($"Settings/Controls/{label}"); 

        buttons.Label.TMPText.text = translatedLabel;

        rows.Add(new Row()
         {
             Action      = action, 
             ActionRange = actionRange, 
             Buttons     = buttons,
             Name        = translatedLabel,
         });
    }

    /// <summary>
    /// The clicked map becomes the replace target only if it still holds the id. Otherwise no old
    /// binding is deleted after mapping.
    /// </summary>
    private void OnInputFieldClicked(Int32 index, ControllerMap joystickMap, Int32 actionElementMapToReplaceId)
    {
        if (index < 0 || index >= rows.Count)
        {
            return;
        }

        ControllerMap controllerMap;

        if (joystickMap.ContainsElementMap(actionElementMapToReplaceId)) controllerMap = joystickMap;
        else controllerMap = null;

        _replaceTargetMapping = new TargetMapping
                                {
                                    ActionElementMapId = actionElementMapToReplaceId,
                                    ControllerMap      = controllerMap,
                                };
        
        StartCoroutine(StartListeningDelayed(index, joystickMap, actionElementMapToReplaceId));
    }

    private IEnumerator StartListeningDelayed(Int32 index, ControllerMap controllerMap, Int32 actionElementMapToReplaceId)
    {
        // The 0.1 s wait lets the confirming press pass before the mapper starts polling.
        yield return new WaitForSeconds(0.1f);
    
        // Listens only on the clicked map and replaces the element with the clicked id.
        inputMapper_controller.Start(new InputMapper.Context()
                                   {
                                       actionId   = rows[index].Action.id,
                                       controllerMap = controllerMap,
                                       actionRange                   = rows[index].ActionRange,
                                       actionElementMapToReplace = controllerMap.GetElementMap(actionElementMapToReplaceId),
                                   });

        // Player 0's menu maps are off while listening, so the press does not also drive the menu.
        // OnStopped re-enables them.
        Player0.controllers.maps.SetMapsEnabled(false, UI_CATEGORY);
        Panel.Disabled = true;
        OverlayRoot.SetActive(true);
        OverlayTitle.text = I2.Loc.LocalizationManager.GetTranslation($"Settings/Controls/BindKeyTitle", a => rows[index].Name);
    }

    /// <summary>
    /// Escape on the keyboard, or the joystick element named "Back", cancels the listen and is
    /// refused, so neither can be bound.
    /// </summary>
    private Boolean OnIsElementAllowed(ControllerPollingInfo info)
    {
        if (info.controllerType == ControllerType.Keyboard && info.keyboardKey == KeyCode.Escape)
        {
            inputMapper_controller.Stop();
            return false;
        }

        if (info.controllerType == ControllerType.Joystick && info.elementIdentifierName == "Back")
        {
            inputMapper_controller.Stop();
            return false;
        }

        return true;
    }
    
    private void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        inputMapper_controller.Stop();

        // The old element is deleted only when the new binding ended up in a different map from
        // the target.
        if (_replaceTargetMapping.ControllerMap != null && data.actionElementMap.controllerMap != _replaceTargetMapping.ControllerMap)
        {
            _replaceTargetMapping.ControllerMap.DeleteElementMap(_replaceTargetMapping.ActionElementMapId);
        }
        
        RedrawUI();
    }

    private void OnStopped(InputMapper.StoppedEventData data)
    {
        // StateUpdate re-enables the panel on the next frame.
        _enablePanelNextFrame = Time.frameCount + 1;
        OverlayRoot.SetActive(false);
        Player0.controllers.maps.SetMapsEnabled(true, UI_CATEGORY);
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        inputMapper_controller.Stop();
        
        inputMapper_controller.RemoveAllEventListeners();

        // Saves the remapped bindings when leaving the screen.
        ReInput.userDataStore.Save();
        
        gameObject.SetActive(false);
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }
}
