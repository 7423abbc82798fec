/*
 * Defines a falling note on a track and the static events it raises. Init sets up either a
 * single-tap or a long-hold look and resets all state. LateUpdate then moves the node by its speed
 * each frame, reports a miss once its head leaves the bottom of the screen, and deactivates it
 * once the whole node is off screen. A press, whether from the pointer or from autoplay near the
 * bottom edge, plays the first key and collects any attached gift. For a long note it also plays
 * one more key every tickTime until keyCount keys have played or the finger lifts.
 */
using System.Collections.Generic;
using DG.Tweening;
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvroVan.Game
{
    /// <summary>
    /// Carries the node, its section index and the key index to play; Tick passes keyStartIndex
    /// plus the current tick count.
    /// </summary>
    public class KeyPlayEvent : UnityEngine.Events.UnityEvent<KeyNode, int, int>
    {
    }

    /// <summary>
    /// The events are static and shared by every node, so a listener subscribes once and receives
    /// whichever node raised the event.
    /// </summary>
    public class KeyNodeEvent : UnityEngine.Events.UnityEvent<KeyNode>
    {
        public static KeyPlayEvent OnKeyPlay = new KeyPlayEvent();
        public static KeyNodeEvent OnKeyMiss = new KeyNodeEvent();

        //播放音符事件
        public static KeyNodeEvent onSingleKeyTouch = new KeyNodeEvent();
        public static KeyNodeEvent onLongKeyTouchStart = new KeyNodeEvent();
        public static KeyNodeEvent onLongKeyTouchEnd = new KeyNodeEvent();
        public static KeyNodeEvent OnLongKeyComplete = new KeyNodeEvent();
        public static KeyNodeEvent onKeyTouch = new KeyNodeEvent();
    }


    public class KeyNode : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool alive;
        public SpriteRenderer body;
        private float bodyLength;

        private int currentTickIndex;
        private GiftBox gift;
        public SpriteRenderer headIcon;
        [HideInInspector] public int keyCount;
        public int keyStartIndex;
        [HideInInspector] public KeyType keyType;
        [HideInInspector] public Sprite longHeadTex;

        private bool missed, paused;

        private readonly float headLength = 1.88f;
        private readonly float nodeWidth = 1.88f;

        private Rect screenRect;

        public int sectionIndex;

        [HideInInspector] public Sprite singleHeadTex;

        private Vector3 speed;
        public SpriteRenderer tailIcon;

        private Dictionary<int, GameObject> tails;
        private float tickTime;

        private float totalLength;
        private bool touchComplete;
        private bool touched;
        private bool touching;
        private Vector3 speedTmpSave;
        public int trackIndex;

        public void OnPointerDown(PointerEventData eventData)
        {
            // Because touched is never cleared after a press, a node can be pressed only once, and
            // autoplay nodes ignore real pointer input.
            if (touched || paused || !alive || autoPlay) return;
            var pos = eventData.pointerCurrentRaycast.worldPosition;
            StartTouch(pos);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!alive) return;
            // A single note has already released inside StartTouch, so for it a pointer up does
            // nothing.
            if (!touching || autoPlay) return;
            ReleaseTouch();
        }


        private void Awake()
        {
            // The rect is in world units and centered on the origin; only the camera's size and
            // aspect are used, not its position.
            var h = Camera.main.orthographicSize * 2;
            var w = h * Camera.main.aspect;
            screenRect = new Rect(-w / 2, -h / 2, w, h);
            tails = new Dictionary<int, GameObject>();
        }


        public void Init(KeyType keyType, int trackIndex, int sectionIndex, int keyStartIndex, int keyCount,
            float tickTime, float speed)
        {
            this.keyType = keyType;
            this.sectionIndex = sectionIndex;
            this.keyStartIndex = keyStartIndex;
            this.tickTime = tickTime;
            this.keyCount = keyCount;
            this.trackIndex = trackIndex;

            // Example: keyCount 3 gives 2 * TickLength + 1.88, while keyCount 1 gives just the
            // head length of 1.88.
            totalLength = GameConfig.TickLength * (keyCount - 1) + headLength;

            if (keyType == KeyType.LongStart || keyType == KeyType.BigStart)
            {
                //搞成长按的页面
                headIcon.sprite = longHeadTex;
                body.gameObject.SetActive(true);
                body.color = Color.white;
                tailIcon.gameObject.SetActive(true);
                body.transform.localPosition = new Vector3(0, totalLength - headLength / 2f + 0.14f);
            }
            else
            {
                //搞成单击的页面
                headIcon.sprite = singleHeadTex;
                body.gameObject.SetActive(false);
                tailIcon.gameObject.SetActive(false);
            }

            headIcon.gameObject.SetActive(true);

            // Starts with the full body length, which puts the head at local y 0.
            UpdateBodyLength(totalLength);

            this.speed = new Vector3(0, speed);
            currentTickIndex = 0;
            touched = false;
            touching = false;
            missed = false;
            paused = false;
            alive = true;
            touchComplete = false;
        }

        /// <summary>
        /// Index 0 is skipped because the head marks the first key. Each true entry i gets a copy
        /// of the tail icon at i * TickLength. Its key i matches currentTickIndex in Tick, so each
        /// marker is destroyed as its tick plays.
        /// </summary>
        public void SetLongTickData(List<bool> notes)
        {
            tails.Clear();
            for (var i = 1; i < notes.Count; i++)
                if (notes[i])
                {
                    var go = Instantiate(tailIcon.gameObject, tailIcon.transform.parent);
                    go.transform.localPosition = new Vector3(0, i * GameConfig.TickLength);
                    tails.Add(i, go);
                }

            // The original tail icon only serves as the template and is hidden.
            tailIcon.gameObject.SetActive(false);
        }

        public void AddGift(GiftBox item)
        {
            // Parenting makes the gift move with the node, and it is placed on the head.
            gift = item;
            item.transform.SetParent(transform);
            item.transform.position = GetHitPos();
        }

        private void LateUpdate()
        {
            if (paused || !alive) return;

            // Autoplay presses once the head is less than 3 units above the bottom edge of the
            // screen.
            if (autoPlay)
                if (!touching && !touched)
                {
                    var hintPos = headIcon.transform.position;
                    if (hintPos.y < screenRect.yMin + 3) StartTouch(hintPos);
                }

            var deltaMove = speed * Time.deltaTime;

            UpdateMove(deltaMove);

            // Nodes move downward, so deltaMove.y is negative and the held body shortens by the
            // distance moved. The head's local y rises by the same amount, which keeps the head
            // still on screen while the body slides through it.
            if (keyType == KeyType.LongStart || keyType == KeyType.BigStart)
                if (touching) //长按状态，更新body高度
                    UpdateBodyLength(bodyLength + deltaMove.y);
        }

        public void MoveByTime(float time)
        {
            // Moves the node directly, without the miss or off-screen checks of UpdateMove.
            transform.position += speed * time;
        }

        public void stopMove()
        {
            // ContinueStartMove restores the speed saved here.
            speedTmpSave = speed;
            speed = new Vector3(0f,0f,0f);
        }
        
        public void ContinueStartMove()
        {
            speed = speedTmpSave;
        }

        private void UpdateBodyLength(float height)
        {
            // Clamps the length between headLength and totalLength, so the head's local y stays
            // between 0 and totalLength minus headLength.
            if (height < headLength) height = headLength;
            if (height > totalLength) height = totalLength;

            bodyLength = height;

            body.size = new Vector2(nodeWidth, bodyLength);

            headIcon.transform.localPosition = new Vector3(0, totalLength - bodyLength);
        }

        protected void UpdateMove(Vector3 d)
        {
            transform.position += d;

            //末端超出屏幕判定
            if (transform.position.y + headLength < screenRect.yMin)
                if (!touched && !touching && !missed)
                {
                    missed = true;
                    KeyNodeEvent.OnKeyMiss.Invoke(this);
                }

            // A missed node is not deactivated by this check; it stays alive and keeps moving.
            if (!missed)
                if (transform.position.y + totalLength + headLength < screenRect.yMin) //整个节点移动出渲染区域销毁
                {
                    Remove();
                }
        }

        private bool autoPlay;

        public void SetAutoPlay()
        {
            autoPlay = true;
        }

        /// <summary>
        ///     手指按下
        /// </summary>
        /// <param name="pos"></param>
        private void StartTouch(Vector3 pos)
        {
            // touching marks an ongoing hold, while touched stays set for good.
            touching = true;
            touched = true;

            KeyNodeEvent.onKeyTouch.Invoke(this);

            //播放音符
            KeyNodeEvent.OnKeyPlay.Invoke(this, sectionIndex, keyStartIndex);

            //玩法事件：点击到音符宝箱
            if (gift != null)
            {
                GameEvent.OnGetGiftBox.Invoke(gift);
                gift.remove();
                gift = null;
            }

            if (keyType == KeyType.LongStart || keyType == KeyType.BigStart)
            {
                // The first Tick runs after tickTime and then repeats every tickTime until
                // ReleaseTouch cancels it.
                InvokeRepeating("Tick", tickTime, tickTime);
                KeyNodeEvent.onLongKeyTouchStart.Invoke(this);
            }
            else
            {
                // A single note releases at once, which removes it.
                KeyNodeEvent.onSingleKeyTouch.Invoke(this);
                //对于单击音符，直接手指松开
                ReleaseTouch();
            }
        }

        /// <summary>
        ///     手指松开
        /// </summary>
        private void ReleaseTouch()
        {

            touching = false;
            if (keyType == KeyType.LongStart || keyType == KeyType.BigStart)
            {
                CancelInvoke("Tick");
                // Only Tick sets touchComplete. A hold released early instead fades the body to
                // alpha 0.2 and hides the head, and the node keeps moving until it leaves the
                // screen.
                if (touchComplete)
                {
                    KeyNodeEvent.OnLongKeyComplete.Invoke(this);

                    //所有的tick播放完毕
                    Remove();
                }
                else
                {
                    //未循环完毕，淡出剩余长音符
                    body.DOFade(0.2f, 0.2f);
                    headIcon.gameObject.SetActive(false);
                }

                // Raised in both cases, after OnLongKeyComplete when the hold completed.
                KeyNodeEvent.onLongKeyTouchEnd.Invoke(this);
            }
            else
            {
                headIcon.gameObject.SetActive(false);
                Remove();
            }
        }

        /// <summary>
        ///     长音符间隔播放tick
        /// </summary>
        private void Tick()
        {
            // Example with keyCount 4: ticks 1, 2 and 3 play keys start+1 to start+3, and at tick
            // 3 the note completes, so keyCount keys play in all, counting the first key played on
            // the press.
            currentTickIndex++;
            KeyNodeEvent.OnKeyPlay.Invoke(this, sectionIndex, keyStartIndex + currentTickIndex);
            if (tails.ContainsKey(currentTickIndex)) Destroy(tails[currentTickIndex]);

            //全部tick播放完毕时，提前释放手指松开的逻辑
            if (currentTickIndex >= keyCount - 1)
            {
                touchComplete = true;
                ReleaseTouch();
            }
        }

        public void Pause()
        {
            // Stops LateUpdate and blocks new presses; in the shown code only Init clears it
            // again.
            paused = true; //暂停更新

            if (touching)
            {
                //前面已经播放的长音符内容，强制结束
                ReleaseTouch();
            }

            // Nudges the node 3 units up over 0.3 s.
            transform.DOBlendableLocalMoveBy(new Vector3(0, 3f), 0.3f).SetEase(Ease.OutCubic);
        }

        /// <summary>
        ///     长音符即将超过容许漏拍事件 闪烁
        /// </summary>
        public void BlinkIt()
        {
            // From() animates from alpha 0 back to the current alpha, and the odd count of 9 yoyo
            // loops ends on the current alpha.
            body.DOFade(0f, 0.1f).From().SetLoops(9, LoopType.Yoyo);
            headIcon.DOFade(0f, 0.1f).From().SetLoops(9, LoopType.Yoyo);
        }

        public virtual Vector3 GetHitPos()
        {
            return headIcon.transform.position;
        }

        public void Remove()
        {
            // The node is deactivated rather than destroyed, so Init can reuse it; its tail
            // markers and gift are destroyed.
            alive = false;
            foreach (var go in tails.Values) Destroy(go);
            if (gift != null)
            {
                gift.remove();
                gift = null;
            }

            gameObject.SetActive(false);
        }
    }
}
