/*
 * Shows recent chat messages from a fixed pool of MaxEntryCount entries, with the newest in the
 * last slot. AddChat shifts older messages toward index 0, and Update keeps the list visible for
 * StayDuration after the last add or Show.
 */
using Quantum;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Chat : MonoBehaviour
{
    public ChatEntry Prefab;
    public Transform Root;
    public int MaxEntryCount;
    public float StayDuration;

    private ChatEntry[] _entries;
    private float _lastChatAction = float.MinValue;
    private bool _entriesAvailable = false;

    public void Awake()
    {
        // Created once in Awake and hidden; later code reuses these entries instead of creating
        // more.
        _entries = new ChatEntry[MaxEntryCount];
        for (int i = 0; i < MaxEntryCount; i++)
        {
            _entries[i] = Instantiate(Prefab, Root);
            _entries[i].gameObject.SetActive(false);
        }
    }

    public unsafe void AddChat(Player* player, string messageTerm)
    {
        var skin = player->PlayerSkin;
        // Each entry copies the next one, so slot 0's message is discarded, e.g. [A,B,C] plus D
        // becomes [B,C,D].
        for (int i = 0; i < MaxEntryCount - 1; i++)
        {
            var entry = _entries[i];
            var oldEntry = _entries[i + 1];
            entry.Icon.sprite = oldEntry.Icon.sprite;            
            entry.Name.text = oldEntry.Name.text;        
            entry.Name.color = oldEntry.Name.color;        
            entry.Text.Term = oldEntry.Text.Term;            
            entry.gameObject.SetActive(oldEntry.gameObject.activeSelf);
        }

        var last = _entries[MaxEntryCount - 1];
        last.Icon.sprite = Game.Assets.CharacterSkins[skin.BaseSkinID].Subskins[skin.SubSkinID].HeadAliveWithoutBorder;
        last.Name.text = QuantumWorld.GetPlayerNameCensored(skin);
        last.Name.color = Game.Assets.ColorSkins[skin.ColorID].Color;
        last.Text.Term = messageTerm;
        last.gameObject.SetActive(true);

        // Unscaled time keeps the display timer running while the time scale is changed.
        _lastChatAction = Time.unscaledTime;
        _entriesAvailable = true;
    }

    public void Show()
    {
        _lastChatAction = Time.unscaledTime;
    }
    
    public void Update()
    {
        // Visible only within StayDuration of the last action and after at least one message has
        // been added.
        Root.gameObject.SetActive(_lastChatAction + StayDuration > Time.unscaledTime && _entriesAvailable);
    }

    public void Clear()
    {
        for (int i = 0; i < MaxEntryCount; i++)
        {
            _entries[i].gameObject.SetActive(false);
        }
        // float.MinValue makes the next Update hide the root.
        _lastChatAction = float.MinValue;
    }
}
