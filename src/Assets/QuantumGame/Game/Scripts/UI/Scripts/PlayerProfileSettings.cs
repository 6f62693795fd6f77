/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using Quantum;
using Quantum.Retimed.Commands;
using Quantum.Retimed.Prototypes;
using I2.Loc;
using TalraDor.Linq;
using Newtonsoft.Json;
using Rewired;
using UnityEngine;

public class PlayerProfileSettings : MonoBehaviour
{
}
