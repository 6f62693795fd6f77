/*
 * On each enable, compares the current game state with every settings entry and assigns all
 * inspector values of each entry that lists that state. Entries are applied in array order.
 */
using UnityEngine;

public class SetValueDuringState : MonoBehaviour
{
    [System.Serializable]
    public struct StateValues
    {
        public EGameState[] States;
        public InspectorValue[] Values;

        public void SetValues()
        {
            for (int i = 0; i < Values.Length; i++)
            {
                Values[i].AssignValue();
            }
        }
    }
    public StateValues[] Settings;

    public void OnEnable()
    {
        var state = Game.Current.State;
        for (var i = 0; i < Settings.Length; i++)
        {
            var fitState = false;
            var states = Settings[i].States;
            for (var j = 0; j < states.Length; j++)
            {
                // fitState ORs every comparison, so the scan continues after a match. An empty
                // States array never matches.
                fitState |= state == states[j];
            }
 
            if (fitState)
            {
                Settings[i].SetValues(); 
            }
        }
    }
}
