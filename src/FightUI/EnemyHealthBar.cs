/*
 * Health bar with name, clan, country flag and an optional skull, placed over one target and
 * pooled by AutotargetSupport. Init records the bar color as the visible tint. Show fills in the
 * target's details and fades every part in, and Hide fades them out and deactivates the bar at the
 * end. Refresh sets size and fill while Active, and Update moves the bar to the target's screen
 * position every frame while a target is set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class EnemyHealthBar : MonoBehaviour
    {
        private const float SHOW_SPEED = 1f;
        private const float MAXSIZE = 1f;
        private const float MINSIZE = 0.4f;
        private const float MAXDISTANCE = 1000f;

        public Image Bar;
        public Image Flag;
        public Text Name;
        public Text ClanName;
        public NameTextField NameText;

        public Color EnemyColor;

        public Color FriendColor;

        /// <summary>
        /// These are static, so all bars share the references from the latest Init.
        /// </summary>
        private static AutotargetSupport _autotargetSupport;
        private static FightUI _fightUi;

        private Image _skull;

        private Sequence _showSequence;
        private Color _showColor;

        private Color _hideColor;
        private Color _showColorFlag;
        private Color _hideColorFlag;

        public bool Active
        {
            get;
            private set;
        }

        private RectTransform _myTransform;
        private MapActiveObject _target;

        public void Init(AutotargetSupport autotargetSupport, FightUI fightUi)
        {
            _fightUi = fightUi;
            _autotargetSupport = autotargetSupport;
            _myTransform = GetComponent<RectTransform>();

            _showColor = Bar.color;
            _hideColor = Bar.color;
            _hideColor.a = 0f;
            // The flag is tinted white so the sprite shows its own colors; only its alpha is
            // animated.
            _showColorFlag = Color.white;
            _hideColorFlag = new Color(1f,1f,1f,0f);
        }

        public void Show(MapActiveObject target, Image skull)
        {
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }

            _target = target;

            Active = true;

            SetFactionColor(target.faction);

            _showSequence = DOTween.Sequence();
            Bar.color = _hideColor;
            Flag.color = _hideColorFlag;
            // The name and clan labels take the bar's faction color rather than their own.
            Name.color = _hideColor;
            ClanName.color = _hideColor;

            _showSequence.Append(Bar.DOColor(_showColor, SHOW_SPEED));
            _showSequence.Join(Flag.DOColor(_showColorFlag, SHOW_SPEED));
            _showSequence.Join(Name.DOColor(_showColor, SHOW_SPEED));
            _showSequence.Join(ClanName.DOColor(_showColor, SHOW_SPEED));

            _skull = skull;

            if (_skull != null)
            {
                // The shared skull is moved under the flag's parent and fades in with the bar.
                // Hide and InstantHide move it back beside this bar and disable it.
                _skull.transform.parent = Flag.transform.parent;
                _skull.transform.localScale = Vector3.one;
                _skull.color = _hideColor;
                _skull.gameObject.SetActive(true);
                _showSequence.Join(_skull.DOColor(_showColor, SHOW_SPEED));    
            }

            NameText.text = _target.Name;
            // A clan named X shows as <X>; a null or empty clan shows nothing.
            ClanName.text = string.IsNullOrEmpty(_target.ClanName) ? string.Empty : "<" + _target.ClanName +">";

            if (target.PlayerParams != null)
            {
                // The region is lowercased before the flag lookup. Targets without PlayerParams
                // get no flag.
                Flag.sprite = CountryFlagsList.GetFlag(target.PlayerParams.Region.ToLower());
                Flag.gameObject.SetActive(true);
            }
            else
            {
                Flag.gameObject.SetActive(false);
            }
            gameObject.SetActive(true);
            _showSequence.Play();
        }

        public void Hide()
        {
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }
            _showSequence = DOTween.Sequence();
            _showSequence.Append(Bar.DOColor(_hideColor, SHOW_SPEED));
            _showSequence.Join(Flag.DOColor(_hideColorFlag, SHOW_SPEED));
            _showSequence.Join(Name.DOColor(_hideColor, SHOW_SPEED));
            _showSequence.Join(ClanName.DOColor(_hideColor, SHOW_SPEED));

            _showSequence.OnComplete(() =>
            {
                gameObject.SetActive(false);
            });

            // The skull is detached and disabled at once, while the rest of the bar fades out.
            if (_skull != null)
            {
                _skull.transform.parent = transform.parent;
                _skull.gameObject.SetActive(false);
                _skull = null;
            }

            Active = false;
        }

        public void InstantHide()
        {
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }

            Bar.color = _hideColor;
            Flag.color = _hideColorFlag;
            Name.color = _hideColor;
            ClanName.color = _hideColor;

            gameObject.SetActive(false);

            if (_skull != null)
            {
                _skull.transform.parent = transform.parent;
                _skull.gameObject.SetActive(false);
                _skull = null;
            }

            Active = false;
        }

        /// <summary>
        /// Hide does not clear _target, so the bar keeps following its target during the fade-out.
        /// </summary>
        private void Update()
        {
            if (_target != null)
            {
                _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_target.center);    
            }
        }

        public void Refresh()
        {
            if (!Active)
            {
                return;
            }

            var distance = (WorldController.PlayerMachine.center - _target.center).magnitude;
            // Same sizing from 1 down to 0.4 as the markers; for example, 250 m gives 0.85.
            var scale = 1f - 0.6f*(distance/MAXDISTANCE);
            if (scale < MINSIZE)
            {
                scale = MINSIZE;
            }
            else if (scale > MAXSIZE)
            {
                scale = MAXSIZE;
            }
            _myTransform.localScale = new Vector3(scale, scale, scale);

            // Image.fillAmount works on a 0–1 scale, so health is used as the filled fraction.
            Bar.fillAmount = _target.health;
        }

        /// <summary>
        /// Only RGB changes, which keeps the bar's alpha from Init. Any faction other than Friend
        /// counts as an enemy.
        /// </summary>
        private void SetFactionColor(DestroybleObject.Faction faction)
        {
            if (faction == DestroybleObject.Faction.Friend)
            {
                _showColor.r = FriendColor.r;
                _showColor.g = FriendColor.g;
                _showColor.b = FriendColor.b;
            }
            else
            {
                _showColor.r = EnemyColor.r;
                _showColor.g = EnemyColor.g;
                _showColor.b = EnemyColor.b;
            }
        }
    }
}
