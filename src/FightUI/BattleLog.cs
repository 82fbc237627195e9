/*
 * Shows battle event messages through a lazily created singleton. Both static Show overloads first
 * call CheckInstance, which loads the BattleLog prefab under the fight UI root if no instance
 * exists, and then pass the texts to a pooled BattleLogField. Init makes the serialized field the
 * first pool entry and builds the icon lookup. OnDestroy clears the static reference, so the next
 * Show recreates the prefab.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FightUI
{
    /// <summary>
    /// Сообщения о событиях на поле боя
    /// </summary>
    public class BattleLog : MonoBehaviour
    {
        /// <summary>
        /// Иконки сообщений на поле
        /// </summary>
        public enum IconType
        {
            Kill
        }

        [SerializeField] BattleLogField logField;
        [SerializeField] IconType[] IconTypes;
        [SerializeField] Sprite[] IconSprites;

        ListIteratorBehaivor<BattleLogField> fields;

        Dictionary<IconType, Sprite> icons;

        static BattleLog instance;

        static void CheckInstance()
        {
            if (instance != null)
                return;

            var inst = Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/BattleLog"));
            inst.transform.SetParent(FightUI.MainTransform);

            // Checked again so that Init is skipped if instantiating the prefab has already set
            // instance.
            if (instance == null)
            {
                instance = inst.GetComponent<BattleLog>();
                instance.Init();
            }
        }

        BattleLogField GetField()
        {
            var log = fields.nextInactive;
            // The candidate is reused only when it is not showing; otherwise a copy of the
            // template is made under the same parent and added to the pool, so the pool grows
            // while messages overlap.
            if (!log.isActiveAndEnabled)
                return log;

            log = Instantiate(logField, logField.transform.parent);
            fields.list.Add(log);
            return log;
        }

        public void Init()
        {
            fields = new ListIteratorBehaivor<BattleLogField>();
            fields.list.Add(logField);
            logField.Hide();

            //подвязываем спрайты к типам
            icons = new Dictionary<IconType, Sprite>();
            // Types and sprites are paired by index up to the length of the shorter array; a
            // repeated IconType makes Dictionary.Add throw.
            for (int i = 0; i < IconTypes.Length && i < IconSprites.Length; i++)
            {
                icons.Add(IconTypes[i], IconSprites[i]);
            }

            instance = this;
        }

        /// <summary>
        /// Выводит событие на экран
        /// </summary>
        /// <param name="rightText">текст справа</param>
        /// <param name="icon">иконка сообщения</param>
        /// <param name="leftText">текст слева</param>
        /// <param name="hideDelay">задержка перед исчезновением сообщения</param>
        void ShowField(string rightText = "", Sprite icon = null, string leftText = "", float hideDelay = 5f)
        {
            GetField().Show(rightText, icon, leftText, hideDelay);
        }

        private void OnDestroy()
        {
            instance = null;
        }
        
        public static void Show(string rightText = "", Sprite icon = null, string leftText = "", float hideDelay = 5f)
        {
            CheckInstance();
            instance.ShowField(rightText, icon, leftText, hideDelay);
        }

        /// <summary>
        /// Регистрация игрового события
        /// </summary>
        /// <param name="sender">Объект-источник</param>
        /// <param name="icon">иконка события</param>
        /// <param name="target">объект-цель</param>
        /// <param name="hideDelay">задержка перед исчезновением</param>
        public static void Show(DestroybleObject sender = null, IconType icon = IconType.Kill, DestroybleObject target = null, float hideDelay = 5f)
        {
            CheckInstance();
            var senderObject = sender as MapActiveObject;
            // The sender name is left empty when the sender is not a MapActiveObject or is the
            // target itself, so a self-destruction shows only the target.
            var senderName = senderObject == null || sender == target ? string.Empty : senderObject.Name;

            var targetObject = target as MapActiveObject;
            var targetName = targetObject == null ? string.Empty : targetObject.Name;

            // The target name goes to the right text and the sender name to the left; an IconType
            // with no mapped sprite throws KeyNotFoundException.
            Show(targetName, instance.icons[icon], senderName, hideDelay);
        }
    }
}
