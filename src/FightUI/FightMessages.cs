/*
 * Queues short fight messages and shows them one at a time in a single text field. Show appends to
 * the queue and starts playback only when the field is hidden. Next shows the oldest message with
 * a fade-in, hold and fade-out sequence, and on completion either moves to the next message or
 * hides the field. Clear stops the sequence, empties the queue and hides the field.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
public class FightMessages : MonoBehaviour
{
    private static FightMessages _instance = null;    
    
    public Text TextField;
    
    private Sequence _messageSequence;
    private List<string> _messages;

    private bool _initialized;

    private Color _showTextColor, _hideTextColor;

    public void Init()
    {
        // Awake calls Init too, so the flag turns any later call into a no-op.
        if (_initialized)
        {
            return;
        }

        _messages = new List<string>();

        _instance = this;

        TextField.gameObject.SetActive(false);
        _showTextColor = TextField.color;
            
        _hideTextColor = TextField.color;
        _hideTextColor.a = 0;

        _initialized = true;
    }

    void Awake()
    {        
        Init();
    }

    public static void Show(string message)
    {
        if (_instance == null || !_instance._initialized)
        {
            return;
        }
        _instance._messages.Add(message);

        // An active field means a sequence is running, and its OnComplete will reach the new
        // message.
        if (!_instance.TextField.gameObject.activeSelf)
        {
            _instance.Next();
            
        }
    }

    private void Next()
    {
        // Needs a non-empty queue; both callers add or check a message first.
        TextField.text = _messages[0];
        _messages.RemoveAt(0);
        TextField.color = _hideTextColor;
        TextField.gameObject.SetActive(true);

        if (_messageSequence != null)
        {
            _messageSequence.Kill();
        }

        _messageSequence = DOTween.Sequence();

        // Each message lasts 0.2 + 1.4 + 0.3 = 1.9 seconds.
        _messageSequence.Append(TextField.DOColor(_showTextColor, 0.2f));
        _messageSequence.AppendInterval(1.4f);
        _messageSequence.Append(TextField.DOColor(_hideTextColor, 0.3f));
        _messageSequence.OnComplete(() =>
        {
            if (_messages.Count > 0)
            {
                Next();
            }
            else
            {
                TextField.gameObject.SetActive(false);
            }
        });
    }

    public static void Clear()
    {
        if (_instance == null || !_instance._initialized)
        {
            return;
        }

        if (_instance._messageSequence != null)
        {
            // Killing the sequence skips its OnComplete, so the cleared queue is not advanced.
            _instance._messageSequence.Kill();
        }

        _instance._messages.Clear();
        _instance.TextField.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Clearing the static reference makes later Show and Clear calls return without acting.
        _initialized = false;
        _instance = null;
    }
}
}
