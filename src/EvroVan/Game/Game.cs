/*
 * Runs one falling-note round of a four-track rhythm game: Start sizes the playfield from the
 * camera, LoadTheme skins the note prefab and builds the node pool, and PlaySong binds the note
 * events and begins section 0. A repeating Tick spawns pooled KeyNode objects key by key, using a
 * shared cursor (createSection, createSectionIndex, createKeyIndex). KeyNodeEvent callbacks then
 * play instrument notes, effects, score and cat-hand animations. A miss or app pause records a
 * restart position for ResumeGame or PauseContinueGame. A finished round restarts faster, and
 * after two rounds the game is won. A tutorial path swaps in its own handlers and spawns fixed
 * teaching notes.
 */
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using EZObjectPools;
using UnityEngine;
using UnityEngine.Events;
using EvroVan.VO;
using EvroVan.Manager.Audio;
using EvroVan.Manager;

namespace EvroVan.Game
{
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Spawn cursor into the current section's key list; Tick reads the key here and then
        /// advances it by one per tick.
        /// </summary>
        private int createKeyIndex;
        private SongSection createSection;
        private int createSectionIndex;
        private List<SongSection> sections;
        /// <summary>
        /// Two key indices in the last section, one per round, indexed by PlayCount. A collected
        /// gift sets its entry to -1, which no key index can match.
        /// </summary>
        private int[] _giftPos;
        /// <summary>
        /// Divides each section's millisecond speed. On round two it is 1.15, so a 500 ms section
        /// ticks about every 0.435 s instead of 0.5 s.
        /// </summary>
        private float _currentSpeedRate = 1f;
        private bool _isGameOver;
        private bool _isHasGiftToFall;
        private EZObjectPool _keyNodePool;
        /// <summary>
        /// Holds "section_key" strings that have already produced a note. It is cleared at every
        /// section start, so each key sounds only once per pass even when two nodes share its
        /// index.
        /// </summary>
        private Dictionary<string, bool> _keyPlayStats;
        private KeyNode _lastCreatedKeyNode;
        /// <summary>
        /// Section and key to restart spawning from, set by OnKeyMiss or PauseGame.
        /// </summary>
        private int _lastMissedKeyIndex;
        private int _lastMissedSectionIndex;
        /// <summary>
        /// Visible world area centred on the origin, with its height extended 1.88 units upward so
        /// yMax lies above the top edge of the screen.
        /// </summary>
        private Rect _screenRect;
        private float _trackWidth;
        private float genKeyNodeY;
        public bool isAppreciate;
        public SpriteRenderer Background;
        private GameObject BackgroundGameObject;
        public SpriteRenderer Cat;
        public GameObject CatWord;
        public UnityArmatureComponent[] CatHands;
        public GameObject GiftBoxPrefab;

        public SpriteRenderer HitLine;
        public ParticleSystem HitRankFx;
        public GameObject KeyNodePrefab;
        public ParticleSystem KeyPlayFx;
        public ParticleSystem LongCompleteFx;
        public ParticleSystem[] LongHitGlowFxs;
        public ParticleSystem NoteFx;
        public int PlayCount;
        public ParticleSystem SingleHitGlowFx;
        public Color TransColor;
        public SongVO songInfo;
        private float currentTickTime;
        /// <summary>
        /// Distance from the bottom of _screenRect to the hit line; hit ranks are measured within
        /// ±0.94 of it.
        /// </summary>
        private float hitPerfectPos = 4.6f;
        /// <summary>
        /// startTickTime and endTickTime bound the per-key fall timing within a section;
        /// CreateKeyNote interpolates between them into currentTickTime.
        /// </summary>
        private float startTickTime;
        private float endTickTime;
        /// <summary>
        /// Set from outside through SetGameRunningStatus; an app pause is only handled while it is
        /// true.
        /// </summary>
        private bool _isGameRunning = false;
        private bool catHasPlayFirstAnimation;
        private bool _isFirstTimePlay;
        /// <summary>
        /// Counts single-note touches in the tutorial and picks which teaching note is respawned
        /// after a miss.
        /// </summary>
        private int firstTimeTouchCount = 0;
        public UnityEvent firstTimeTeachUiStepPass;

        private void Start()
        {
            // Fixes the world width at 7.5 units and derives the height from the aspect ratio. For
            // a 9:16 screen, orthH is about 13.33, the orthographic size is 6.67, the rect spans y
            // -6.67 to 8.55, and each of four tracks is 1.875 wide.
            var orthW = 7.5f;
            var orthH = orthW / Camera.main.aspect;
            _screenRect = new Rect(-orthW / 2, -orthH / 2, orthW, orthH + 1.88f);
            genKeyNodeY = _screenRect.yMax;
            Camera.main.orthographicSize = orthH / 2;
            _trackWidth = orthW / 4;
            _isHasGiftToFall = true;
            _keyPlayStats = new Dictionary<string, bool>();

            /* 根据PlayCat开关，隐藏猫咪 */
            if (GameConfig.ShowPlayCat)
            {
                // Places the cat 3 units below its resting height of yMin + 1.12; CatTransIn later
                // tweens it up into view.
                Cat.transform.position = new Vector3(0, _screenRect.yMin + 1.12f - 3);
                foreach (var mesh in Cat.GetComponentsInChildren<MeshRenderer>())
                {
                    // Gives every hand mesh the current cat's hand texture, so the hands match the
                    // chosen cat sprite.
                    mesh.material.mainTexture = CatManager.CurrentCat.PlayCatHand.texture;
                }
                Cat.sprite = CatManager.CurrentCat.PlayCatNormal;
            }
            else
            {
                Cat.gameObject.SetActive(false); 
            }

            HitLine.transform.position = new Vector3(0, _screenRect.yMin + hitPerfectPos);
            // The hit line starts fully transparent and only appears through HitLineFlash.
            HitLine.color = new Color(1, 1, 1, 0);
        }

        /// <summary>
        /// Normal-play listeners on static events. These are removed only in OnDestroy, so they
        /// stay attached across rounds and resumes.
        /// </summary>
        private void BindNormalGameEvent()
        {
            /* 事件监听 */
            KeyNodeEvent.OnKeyPlay.AddListener(OnKeyPlay);
            KeyNodeEvent.OnKeyMiss.AddListener(OnKeyMiss);
            KeyNodeEvent.onSingleKeyTouch.AddListener(OnSingleKeyTouch);
            KeyNodeEvent.onLongKeyTouchStart.AddListener(OnLongKeyTouchStart);
            KeyNodeEvent.onLongKeyTouchEnd.AddListener(OnLongKeyTouchEnd);
            KeyNodeEvent.OnLongKeyComplete.AddListener(OnLongKeyComplete);
            GameEvent.OnGetGiftBox.AddListener(OnGetGiftBox);
        }

        /// <summary>
        /// Tutorial listeners on the same static events, added on top of any normal ones and
        /// removed by RemoveFirstTimeTeachEvent.
        /// </summary>
        private void BindFirstTimeTeachEvent()
        {
            /* 事件监听 */
            KeyNodeEvent.OnKeyPlay.AddListener(OnFirstPlayTeachUiKeyPlay);
            KeyNodeEvent.OnKeyMiss.AddListener(OnFirstPlayTeachUiKeyMiss);
            KeyNodeEvent.onSingleKeyTouch.AddListener(OnFirstTimeSingleKeyTouch);
            KeyNodeEvent.OnLongKeyComplete.AddListener(OnFirstLongKeyComplete);
            KeyNodeEvent.onLongKeyTouchEnd.AddListener(OnFirstLongKeyTouchEnd);
        }

        private void RemoveFirstTimeTeachEvent()
        {
            /* 事件监听 */
            KeyNodeEvent.OnKeyPlay.RemoveListener(OnFirstPlayTeachUiKeyPlay);
            KeyNodeEvent.OnKeyMiss.RemoveListener(OnFirstPlayTeachUiKeyMiss);
            KeyNodeEvent.onSingleKeyTouch.RemoveListener(OnFirstTimeSingleKeyTouch);
            KeyNodeEvent.OnLongKeyComplete.RemoveListener(OnFirstLongKeyComplete);
            KeyNodeEvent.onLongKeyTouchEnd.RemoveListener(OnFirstLongKeyTouchEnd);
        }

        /// <summary>
        /// Pulses the hit line three times at 0.6 s per fade, 3.6 s in all. It ends at 0.15 alpha
        /// so the line stays faintly visible, then runs the optional callback.
        /// </summary>
        public void HitLineFlash(TweenCallback callback = null)
        {
            HitLine.gameObject.SetActive(true);
            DOTween.Sequence().Append(HitLine.DOFade(1, 0.6f))
                .Append(HitLine.DOFade(0, 0.6f))
                .Append(HitLine.DOFade(1, 0.6f))
                .Append(HitLine.DOFade(0, 0.6f))
                .Append(HitLine.DOFade(1, 0.6f))
                .Append(HitLine.DOFade(0.15f, 0.6f))
                .AppendCallback(() => {
                    if(callback != null)
                    {
                        callback.Invoke();
                    }
                });
        }

        /// <summary>
        /// 加载主题
        /// </summary>
        /// <param name="id"></param>
        public void LoadTheme(int id)
        {
            // Must run before PlaySong or the tutorial. It creates the background, which
            // playThemeBgSound needs, and _keyNodePool, which every spawn needs.
            ThemeResource theme = ThemeManager.getThemeByID(id);
            BackgroundGameObject = Instantiate(theme.PlayBackground, transform);
            this.Background = BackgroundGameObject.GetComponentInChildren<SpriteRenderer>(); 
            // The theme sprites are written onto the prefab's KeyNode before the pool is created
            // from that prefab, so pooled nodes carry the theme graphics.
            var keyNode = KeyNodePrefab.GetComponent<KeyNode>();
            keyNode.longHeadTex = theme.NodeLongHead;
            keyNode.singleHeadTex = theme.NodeSingle;
            keyNode.tailIcon.sprite = theme.NodeLongTail;
            keyNode.body.sprite = theme.NodeLongBody;
            _keyNodePool = EZObjectPool.CreateObjectPool(KeyNodePrefab, "KeyNode", 30, true, true, false);
        }

        public void playThemeBgSound()
        {
            BackgroundGameObject.GetComponent<ThemeBase>().StartPlayEnvSound();
        }


        /// <summary>
        /// Slides the cat to its resting height in 0.5 s. Only the first call also raises hands 0
        /// and 3, each of which drops back after the auto-back delay.
        /// </summary>
        public void CatTransIn(TweenCallback callback = null)
        {
            var tween = Cat.transform.DOMoveY(_screenRect.yMin + 1.12f, 0.5f, false);
            if (!catHasPlayFirstAnimation)
            {
                PlayCatAnimation(0, true);
                PlayCatAnimation(3, true);
            }
            tween.OnComplete(() => {
               if(callback != null)
                {
                    callback.Invoke();
                }
            });
            catHasPlayFirstAnimation = true;
        }

        /// <summary>
        /// Starts round one: it resets round state, announces OnGameStart and schedules section 0's
        /// ticks. It then draws the two gift keys from the last section's Single and LongStart
        /// keys, so that section needs at least one such key.
        /// </summary>
        public void PlaySong(SongVO song, SongPlayData songJsonData, bool isFirstTimePlay = false)
        {
            BindNormalGameEvent();
            _isGameOver = false;
            songInfo = song;
            sections = songJsonData.sections;
            PlayCount = 0;
            _currentSpeedRate = 1f;
            _isFirstTimePlay = isFirstTimePlay;
            GameEvent.OnGameStart.Invoke();
            PlaySongSection(0, 0);

            var all = new List<int>();
            var section = sections[sections.Count - 1];
            for (var i = 0; i < section.keys.Count; i++)
            {
                var type = section.keys[i];
                if (type == (int) KeyType.Single || type == (int) KeyType.LongStart)
                    all.Add(i);
            }

            // The two draws are independent, so both rounds may carry the gift on the same key.
            _giftPos = new[] {all[Random.Range(0, all.Count)], all[Random.Range(0, all.Count)]};

            Debug.Log("生成礼物 :" + _giftPos[0] + "," + _giftPos[1]);
        }

        /// <summary>
        /// Points the spawn cursor at a section and schedules Tick. The interval is speed / 1000 /
        /// rate, clamped to at least MaxSpeedLimit. For example, speed 600 at rate 1 gives a 0.6 s
        /// interval, and a next section of 400 gives an end time of 0.4. The repeat interval is
        /// fixed when scheduled; only the nodes' fall timing ramps toward the end time.
        /// </summary>
        private void PlaySongSection(int sectionIndex, int keyIndex)
        {
            createSectionIndex = sectionIndex;
            createSection = sections[sectionIndex];
            createKeyIndex = keyIndex;
            _keyPlayStats.Clear();
            currentTickTime = createSection.speed / 1000f / _currentSpeedRate;
            if (currentTickTime < GameConfig.MaxSpeedLimit) currentTickTime = GameConfig.MaxSpeedLimit;

            if (sectionIndex < sections.Count - 1)
            {
                endTickTime = sections[sectionIndex + 1].speed / 1000f / _currentSpeedRate;
                if (endTickTime < GameConfig.MaxSpeedLimit) endTickTime = GameConfig.MaxSpeedLimit;
            }
            else
            {
                endTickTime = currentTickTime;
            }

            startTickTime = currentTickTime;

            // The first Tick fires one interval after scheduling, not immediately.
            InvokeRepeating("Tick", currentTickTime, currentTickTime);
        }

        /// <summary>
        /// Continues after a miss: every node is removed and spawning restarts at the missed key,
        /// whose stats entry was cleared by PlaySongSection, so it can sound again.
        /// </summary>
        public void ResumeGame()
        {
            _isGameOver = false;
            ClearKeyNode();
            PlaySongSection(_lastMissedSectionIndex, _lastMissedKeyIndex);
        }

        /// <summary>
        /// Continues after an app pause without clearing nodes. It dereferences
        /// _lastCreatedKeyNode, so a node must exist, for example one created by
        /// GenOnePreviewKeyNode.
        /// </summary>
        public void PauseContinueGame()
        {
            _isGameOver = false;
            PlaySongSection(_lastMissedSectionIndex, _lastMissedKeyIndex);
            _lastCreatedKeyNode.ContinueStartMove();
        }

        /// <summary>
        /// Spawns the next playable node from _lastMissedKeyIndex, advances the time by one tick
        /// interval and freezes it as a preview. TickOne leaves _lastMissedKeyIndex just past that
        /// node, so PauseContinueGame resumes spawning after it.
        /// </summary>
        public void GenOnePreviewKeyNode()
        {
            _lastCreatedKeyNode = null;
            TickOne(_lastMissedKeyIndex);
            if (_lastCreatedKeyNode != null)
            {
                var node = _lastCreatedKeyNode.GetComponent<KeyNode>();
                node.MoveByTime(currentTickTime);
                node.stopMove();
            }
        }

        /// <summary>
        /// Replaces firstTimeTeachUiStepPass with a fresh event, dropping any earlier listeners, so
        /// step listeners must be added after this call.
        /// </summary>
        public void PlayFirstTimeTeach()
        {
            BindFirstTimeTeachEvent();
            firstTimeTeachUiStepPass = new UnityEvent();
        }

        public void FirstTimeTeachComplete()
        {
            RemoveFirstTimeTeachEvent();
        }

        public void FirstPlayTickSingleKeyNode()
        {
            CreateFirstTimeTeachUiKeyNote(0, KeyType.Single, 0, 1);
        }

        public void FirstPlayTickLongKeyNode()
        {
            // A three-key long teaching note whose tick data holds two false flags.
            var node = CreateFirstTimeTeachUiKeyNote(0, KeyType.LongStart, 0, 3);
            var longData = new List<bool>();
            longData.Add(false);
            longData.Add(false);
            node.SetLongTickData(longData);
        }

        /// <summary>
        /// Tutorial hit feedback with no note or score. Rank 2 falls within ±0.94 of the hit line,
        /// rank 1 just below that window or above it while below y 0, and rank 0 higher still. For
        /// example, with yMin -6.67 the window is about -3.01 to -1.13.
        /// </summary>
        private void OnFirstPlayTeachUiKeyPlay(KeyNode node, int sectionIndex, int keyIndex)
        {
            var pos = node.GetHitPos();
            int rank;
            if (pos.y < _screenRect.yMin + hitPerfectPos - 0.94f)
                rank = 1;
            else if (pos.y < _screenRect.yMin + hitPerfectPos + 0.94f)
                rank = 2;
            else if (pos.y < 0)
                rank = 1;
            else
                rank = 0;
            KeyPlayFx.transform.position = pos;
            KeyPlayFx.Emit(1);
            NoteFx.transform.position = pos;
            NoteFx.Emit(Random.Range(1, 3));
            HitRankFx.Clear();

            var sheet = HitRankFx.textureSheetAnimation;
            // The rank picks the row of the texture sheet, choosing which rank graphic is emitted.
            sheet.rowIndex = rank;
            HitRankFx.Emit(1);
        }

        /// <summary>
        /// A missed teaching note is recycled and the same lesson respawns: the single note before
        /// the first touch, the long note after it. From two touches on, nothing respawns.
        /// </summary>
        private void OnFirstPlayTeachUiKeyMiss(KeyNode node)
        {
            node.Remove();
            if(firstTimeTouchCount == 0)
            {
                FirstPlayTickSingleKeyNode();
            } else if(firstTimeTouchCount == 1)
            {
                FirstPlayTickLongKeyNode();
            }
        }

        /// <summary>
        /// Only single touches advance the counter; the long lesson is passed through
        /// OnFirstLongKeyTouchEnd instead.
        /// </summary>
        private void OnFirstTimeSingleKeyTouch(KeyNode node)
        {
            firstTimeTouchCount++;
            firstTimeTeachUiStepPass.Invoke();
        }

        private void OnFirstLongKeyComplete(KeyNode node)
        {
            LongCompleteFx.transform.position = node.GetHitPos();
            var main = LongCompleteFx.main;
            // The burst grows with note length; a 3-key note gives size 8 and sub-emitter radius
            // 2.
            var size = 5 + node.keyCount;
            main.startSize = size;
            var shape = LongCompleteFx.subEmitters.GetSubEmitterSystem(0).shape;
            shape.radius = size / 4f;
            LongCompleteFx.Emit(1);
        }

        private void OnFirstLongKeyTouchEnd(KeyNode node)
        {
            firstTimeTeachUiStepPass.Invoke();
        }

        /// <summary>
        /// Mirrors CreateKeyNote but uses a fixed 0.5 s tick time, which overwrites the shared
        /// currentTickTime. Tracks 0 to 3 centre at x -2.81, -0.94, 0.94 and 2.81 on a 7.5-wide
        /// field, and z separates nodes by key index.
        /// </summary>
        private KeyNode CreateFirstTimeTeachUiKeyNote(int track, KeyType keyType, int keyStartIndex, int keyCount)
        {
            var pos = new Vector3(track * _trackWidth - _screenRect.width / 2 + _trackWidth / 2, genKeyNodeY, 0.0001f * keyStartIndex);
            currentTickTime = 0.5f;
            var speed = -GameConfig.TickLength / currentTickTime;
            GameObject newNode;
            _keyNodePool.TryGetNextObject(pos, Quaternion.identity, out newNode);
            var node = newNode.GetComponent<KeyNode>();
            node.Init(keyType, track, createSectionIndex, keyStartIndex, keyCount, currentTickTime, speed);
            if (isAppreciate)
                node.SetAutoPlay();
            return node;
        }

        /// <summary>
        /// 拆分 创建note逻辑
        /// </summary>
        private void Tick()
        {
            var keyType = (KeyType) createSection.keys[createKeyIndex];
            var track = Random.Range(0, 4);
            if (_lastCreatedKeyNode != null)
                while (track == _lastCreatedKeyNode.trackIndex)
                    track = Random.Range(0, 4);

            switch (keyType)
            {
                case KeyType.None:
                    break;
                case KeyType.Single:
                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, createKeyIndex, 1);
                    break;
                case KeyType.Double:
                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, createKeyIndex, 1);
                    // The partner note goes two tracks away: 0 pairs with 2 and 1 pairs with 3.
                    var track2 = track > 1 ? track - 2 : track + 2;
                    CreateKeyNote(track2, keyType, createKeyIndex, 1);
                    break;
                case KeyType.LongStart:
                case KeyType.BigStart:
                    var longData = new List<bool>();
                    longData.Add(true);
                    var keyCount = 1;
                    // Counts the LongTail keys that directly follow. Each tail records whether any
                    // instrument has a non-"0" note there. For example, keys LongStart, LongTail,
                    // LongTail, Single give keyCount 3 and data [true, a, b].
                    for (var i = createKeyIndex + 1; i < createSection.keys.Count; i++)
                        if (createSection.keys[i] == (int) KeyType.LongTail)
                        {
                            keyCount++;
                            var haveValue = false;
                            foreach (var instrument in createSection.instruments)
                            {
                                var noteData = instrument.notes[i];
                                if (noteData != "0")
                                {
                                    haveValue = true;
                                    break;
                                }
                            }
                            longData.Add(haveValue);
                        }
                        else
                        {
                            break;
                        }

                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, createKeyIndex, keyCount);
                    _lastCreatedKeyNode.SetLongTickData(longData);

                    // Long notes of more than three keys have a 15% chance of a twin on the
                    // opposite track with the same tick data.
                    if (keyCount > 3)
                        if (Random.Range(0, 100) < 15)
                        {
                            var track1 = track > 1 ? track - 2 : track + 2;
                            var node = CreateKeyNote(track1, keyType, createKeyIndex, keyCount);
                            node.SetLongTickData(longData);
                        }

                    break;
                case KeyType.LongTail:
                    break;
                default:
                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, createKeyIndex, 1);
                    break;
            }

            // The gift is attached only in the last section of a normal game, when the cursor
            // reaches this round's gift key and that gift was not yet collected.
            if (!_isFirstTimePlay && !isAppreciate && createSectionIndex == sections.Count - 1 &&
                createKeyIndex == _giftPos[PlayCount])
            {
                Debug.Log("xiaoming -> fall gift");
                var gift = Instantiate(GiftBoxPrefab).GetComponent<GiftBox>();
                gift.index = PlayCount;
                _lastCreatedKeyNode.AddGift(gift);
            }

            createKeyIndex++;
            // At the end of a section, spawning moves to the next section. After the last one,
            // completion is polled every 0.1 s, starting after 2 s.
            if (createKeyIndex >= createSection.keys.Count)
            {
                CancelInvoke("Tick");
                if (createSectionIndex < sections.Count - 1)
                    PlaySongSection(createSectionIndex + 1, 0);
                else
                    InvokeRepeating("checkKeyNodeClear", 2f, 0.1f);
                return;
            }
        }

        /// <summary>
        /// Preview version of Tick that recurses through keys without a timer. None, LongTail and
        /// other types advance _lastMissedKeyIndex and continue; Single, Double and long starts
        /// spawn one node, advance past it and stop. For example, keys None, None, Single from
        /// index 0 spawn at 2 and leave the index at 3. Double spawns only one node here, and
        /// reaching the section's end stops with nothing more.
        /// </summary>
        private void TickOne(int pauseCreateKeyIndex)
        {
            var keyType = (KeyType) createSection.keys[pauseCreateKeyIndex];
            var track = Random.Range(0, 4);
            if (_lastCreatedKeyNode != null)
                while (track == _lastCreatedKeyNode.trackIndex)
                    track = Random.Range(0, 4);

            switch (keyType)
            {
                case KeyType.None:
                    break;
                case KeyType.Single:
                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, pauseCreateKeyIndex, 1);
                    _lastMissedKeyIndex++;
                    return;
                case KeyType.Double:
                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, pauseCreateKeyIndex, 1);
                    _lastMissedKeyIndex++;
                    return;
                case KeyType.LongStart:
                case KeyType.BigStart:

                    var longData = new List<bool>();
                    longData.Add(true);
                    var keyCount = 1;
                    for (var i = pauseCreateKeyIndex + 1; i < createSection.keys.Count; i++)
                        if (createSection.keys[i] == (int) KeyType.LongTail)
                        {
                            keyCount++;
                            var haveValue = false;
                            foreach (var instrument in createSection.instruments)
                            {
                                var noteData = instrument.notes[i];
                                if (noteData != "0")
                                {
                                    haveValue = true;
                                    break;
                                }
                            }
                            longData.Add(haveValue);
                        }
                        else
                        {
                            break;
                        }

                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, pauseCreateKeyIndex, keyCount);
                    _lastCreatedKeyNode.SetLongTickData(longData);
                    _lastMissedKeyIndex++;

                    return;
                case KeyType.LongTail:
                    break;
                default:
                    _lastCreatedKeyNode = CreateKeyNote(track, keyType, pauseCreateKeyIndex, 1);
                    break;
            }

            _lastMissedKeyIndex++;
            if (pauseCreateKeyIndex + 1 >= createSection.keys.Count)
            {
                return;
            }

            TickOne(pauseCreateKeyIndex + 1);
        }

        /// <summary>
        /// Once the pool has no active nodes left, polling stops and the round ends 2 s later.
        /// </summary>
        private void checkKeyNodeClear()
        {
            if (_keyNodePool.ActiveObjectCount() == 0)
            {
                CancelInvoke("checkKeyNodeClear");
                Invoke("OnSongPlayComplete", 2f);
            }
        }

        /// <summary>
        /// Appreciate mode wins after one pass. Otherwise the first completed pass announces
        /// OnSongPlayComplete and replays from section 0 at rate 1.15, and the second pass sets
        /// game over and wins.
        /// </summary>
        private void OnSongPlayComplete()
        {
            Debug.Log("~~~~~~~~~~~~~~~~song round complete~~~~~~~~~~~~~~~~~");
            if (isAppreciate)
            {
                GameEvent.OnGameWin.Invoke();
                return;
            }
            PlayCount++;
            if (PlayCount >= 2)
            {
                _isGameOver = true;
                GameEvent.OnGameWin.Invoke();
            }
            else
            {
                Debug.Log("~~~~~~~~~~~~~~~~~start next round~~~~~~~~~~~~~~~~~~~~~~");
                GameEvent.OnSongPlayComplete.Invoke();
                _currentSpeedRate = 1.15f;
                PlaySongSection(0, 0);
            }
        }

        /// <summary>
        /// Sets fall timing by the key's position in its section: segment = index / keyCount. For
        /// example, with start 0.6, end 0.4 and key 5 of 10, the tick time is 0.5 s and the speed
        /// is -TickLength / 0.5. It leaves that value in currentTickTime, which
        /// GenOnePreviewKeyNode reads.
        /// </summary>
        private KeyNode CreateKeyNote(int track, KeyType keyType, int keyStartIndex, int keyCount)
        {
            var track0 = track * _trackWidth - _screenRect.width / 2 + _trackWidth / 2;
            var pos = new Vector3(track0, genKeyNodeY, 0.0001f * keyStartIndex);
            var segment = keyStartIndex / (float) createSection.keys.Count;
            currentTickTime = startTickTime + segment * (endTickTime - startTickTime);
            var speed = -GameConfig.TickLength / currentTickTime;
            GameObject newNode;
            _keyNodePool.TryGetNextObject(pos, Quaternion.identity, out newNode);
            var node = newNode.GetComponent<KeyNode>();
            node.Init(keyType, track, createSectionIndex, keyStartIndex, keyCount, currentTickTime, speed);
            if (isAppreciate)
                node.SetAutoPlay();
            return node;
        }

        private void OnKeyPlay(KeyNode node, int sectionIndex, int keyIndex)
        {
            // Doubles and twin long notes share an index, so only the first node of a pair plays
            // the note and scores.
            if (_keyPlayStats.ContainsKey(sectionIndex + "_" + keyIndex))
                return;
            _keyPlayStats.Add(sectionIndex + "_" + keyIndex, true);
            var isPlayNote = PlayNoteAtKeyIndex(sectionIndex, keyIndex);
            // Rank and score are only given when at least one instrument actually sounded; the
            // rank bands match the tutorial handler.
            if (isPlayNote)
            {
                var pos = node.GetHitPos();
                int rank;
                if (pos.y < _screenRect.yMin + hitPerfectPos - 0.94f)
                    rank = 1;
                else if (pos.y < _screenRect.yMin + hitPerfectPos + 0.94f)
                    rank = 2;
                else if (pos.y < 0)
                    rank = 1;
                else
                    rank = 0;

                if (GameConfig.ShowPlayFX)
                {
                    // In appreciate mode with effects on, the method returns here before scoring;
                    // with effects off, it still scores.
                    if (isAppreciate) return;
                    KeyPlayFx.transform.position = pos;
                    KeyPlayFx.Emit(1);
                    NoteFx.transform.position = pos;
                    NoteFx.Emit(Random.Range(1, 3));
                    HitRankFx.Clear();

                    var sheet = HitRankFx.textureSheetAnimation;
                    sheet.rowIndex = rank;
                    HitRankFx.Emit(1);
                }

                // Score is rank + 1, so 1 to 3 points.
                GameEvent.OnGetScore.Invoke(rank + 1);
            }
        }

        private void OnSingleKeyTouch(KeyNode node)
        {
            if (GameConfig.ShowPlayFX)
            {
                SingleHitGlowFx.transform.position = node.GetHitPos();
                SingleHitGlowFx.Emit(1);
            }

            /* 根据PlayCat开关，隐藏猫咪 */
            if (GameConfig.ShowPlayCat)
                PlayCatAnimation(node.trackIndex, true);
        }

        /// <summary>
        /// Tracks 0 and 3 use "track1_go" and tracks 1 and 2 use "track2_go". Tracks 0 and 1 fall
        /// back through LeftHandBack, tracks 2 and 3 through RightHandBack. A hand already moving
        /// restarts from half progress. Cancelling the pending back call keeps the hand up during
        /// rapid taps; with autoback it drops after 0.2 s.
        /// </summary>
        private void PlayCatAnimation(int index, bool autoback)
        {
            var anime = index == 0 || index == 3 ? "track1_go" : "track2_go";
            var backmethod = index < 2 ? "LeftHandBack" : "RightHandBack";
            var animationState = CatHands[index].animation;
            var isPlaying = animationState.isPlaying;
            if (isPlaying)
                CatHands[index].animation.GotoAndPlayByProgress(anime, 0.5f, 1);
            else
                CatHands[index].animation.GotoAndPlayByProgress(anime, 0, 1);
            CancelInvoke(backmethod);
            if (autoback)
                Invoke(backmethod, 0.2f);
        }

        private void LeftHandBack()
        {
            // Chooses the back animation by whether the last animation name contains "1", and acts
            // only on CatHands[0].
            var back = CatHands[0].animation.lastAnimationName.IndexOf("1", System.StringComparison.Ordinal) == -1 ? "track2_back" : "track1_back";
            CatHands[0].animation.Play(back, 1);
        }

        private void RightHandBack()
        {
            // Same choice as LeftHandBack, acting only on CatHands[2].
            var back = CatHands[2].animation.lastAnimationName.IndexOf("1", System.StringComparison.Ordinal) == -1 ? "track2_back" : "track1_back";
            CatHands[2].animation.Play(back, 1);
        }

        /// <summary>
        /// The per-track glow keeps playing and the hand stays raised, with no auto-back, until
        /// OnLongKeyTouchEnd.
        /// </summary>
        private void OnLongKeyTouchStart(KeyNode node)
        {
            if (GameConfig.ShowPlayFX)
            {
                LongHitGlowFxs[node.trackIndex].transform.position = node.GetHitPos();
                LongHitGlowFxs[node.trackIndex].Play();
            }

            /* 根据PlayCat开关，隐藏猫咪 */
            if (GameConfig.ShowPlayCat)
            {
                Cat.sprite = EvroVan.Manager.CatManager.CurrentCat.PlayCatHappy;
                PlayCatAnimation(node.trackIndex, false);
            } 
        }

        private void OnLongKeyTouchEnd(KeyNode node)
        {
            if (GameConfig.ShowPlayFX)
                LongHitGlowFxs[node.trackIndex].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            /* 根据PlayCat开关，隐藏猫咪 */
            if (GameConfig.ShowPlayCat)
            {
                Cat.sprite = EvroVan.Manager.CatManager.CurrentCat.PlayCatNormal;
                var backmethod = node.trackIndex < 2 ? "LeftHandBack" : "RightHandBack";
                // Invoke with zero delay runs the hand return through the same named method that
                // PlayCatAnimation cancels and schedules.
                Invoke(backmethod, 0);
            }
        }

        private void OnLongKeyComplete(KeyNode node)
        {
            if (GameConfig.ShowPlayFX)
            {
                LongCompleteFx.transform.position = node.GetHitPos();
                var main = LongCompleteFx.main;
                var size = 5 + node.keyCount;
                main.startSize = size;
                var shape = LongCompleteFx.subEmitters.GetSubEmitterSystem(0).shape;
                shape.radius = size / 4f;
                LongCompleteFx.Emit(1);
            }
        }

        /// <summary>
        /// Only the first miss counts, because later misses return on _isGameOver. It stores the
        /// missed node's key as the restart point, freezes every active node, stops all scheduled
        /// spawning and completion work, plays the lose sound and raises OnGameLose after 1.5 s.
        /// </summary>
        private void OnKeyMiss(KeyNode node)
        {
            if (_isGameOver)
                return;
            _lastMissedKeyIndex = node.keyStartIndex;
            _lastMissedSectionIndex = node.sectionIndex;
            _isGameOver = true;
            node.BlinkIt();
            /* 根据PlayCat开关，隐藏猫咪 */
            if (GameConfig.ShowPlayCat)
                Cat.sprite = EvroVan.Manager.CatManager.CurrentCat.PlayCatSad;
            foreach (var t in _keyNodePool.ObjectList)
                if (t.activeSelf)
                {
                    var n = t.GetComponent<KeyNode>();
                    n.Pause();
                }

            CancelInvoke("Tick");
            CancelInvoke("checkKeyNodeClear");
            CancelInvoke("OnSongPlayComplete");
            EffectAudioManager.playSound(EffectSound.SingleGameLose);
            DelayDo(() => { GameEvent.OnGameLose.Invoke(); }, 1.5f);
        }

        /// <summary>
        /// Stops scheduled work and calls Remove on every pooled object, active or not. Nulling
        /// _lastCreatedKeyNode lets the next spawn use any track.
        /// </summary>
        public void ClearKeyNode()
        {
            CancelInvoke("Tick");
            CancelInvoke("checkKeyNodeClear");
            CancelInvoke("OnSongPlayComplete");
            _lastCreatedKeyNode = null;
            foreach (var t in _keyNodePool.ObjectList)
            {
                var n = t.GetComponent<KeyNode>();
                n.Remove();
            }

            /* 根据PlayCat开关，隐藏猫咪 */
            if (GameConfig.ShowPlayCat)
                Cat.sprite = EvroVan.Manager.CatManager.CurrentCat.PlayCatNormal;
        }

        /// <summary>
        /// Marking the slot -1 keeps a collected gift from reappearing when a resume replays the
        /// last section.
        /// </summary>
        public void OnGetGiftBox(GiftBox gift)
        {
            _giftPos[gift.index] = -1;
        }

        /// <summary>
        /// Plays every instrument's note at this key, where "0" means silence. The instrument's
        /// list position is its channel. It returns true if any note played.
        /// </summary>
        private bool PlayNoteAtKeyIndex(int sectionIndex, int index)
        {
            var ret = false;
            var instruments = sections[sectionIndex].instruments;
            for (var i = 0; i < instruments.Count; i++)
            {
                var instrument = instruments[i];
                var noteData = instrument.notes[index];
                if (noteData != "0")
                {
                    PlayNote(instrument.type, instrument.notes[index], i, sections[sectionIndex].speed);
                    ret = true;
                }
            }
            return ret;
        }

        private void PlayNote(InstrumentType type, string noteData, int channel, int speed)
        {
            StartCoroutine(SongManager.Instance.Play(type, noteData, channel, speed));
        }

        private void PauseGameTest()
        {
            OnApplicationPause(true);
        }

        /// <summary>
        /// Unity calls this with true when the app loses focus. It is ignored in appreciate mode,
        /// after a game over and while the game is not marked running.
        /// </summary>
        private void OnApplicationPause(bool isPause)
        {
            if (isAppreciate) return;
            if (isPause)
            {
                if (_isGameOver) //gameover by player
                    return;
                if (_isGameRunning == false)
                {
                    return;
                }
                PauseGame();
                Debug.Log("游戏暂停");
            }
            else
            {
                Debug.Log("游戏恢复");
            }
        }

        /// <summary>
        /// Takes the resume point from the newest spawned node rather than a missed one; with no
        /// node, nothing is cancelled or announced.
        /// </summary>
        private void PauseGame()
        {
            if (_lastCreatedKeyNode)
            {
                _lastMissedKeyIndex = _lastCreatedKeyNode.keyStartIndex;
                _lastMissedSectionIndex = _lastCreatedKeyNode.sectionIndex;
            }
            else
            {
                return;
            }

            CancelInvoke("Tick");
            CancelInvoke("checkKeyNodeClear");
            CancelInvoke("OnSongPlayComplete");
            GameEvent.OnGamePause.Invoke();
        }

        public void SetGameRunningStatus(bool status)
        {
            _isGameRunning = status;
        }

        /// <summary>
        /// The events are static and outlive this component, so without removal they would keep
        /// calling into a destroyed Game.
        /// </summary>
        private void OnDestroy()
        {
            /* 移除监听 */
            KeyNodeEvent.OnKeyPlay.RemoveListener(OnKeyPlay);
            KeyNodeEvent.OnKeyMiss.RemoveListener(OnKeyMiss);
            KeyNodeEvent.onSingleKeyTouch.RemoveListener(OnSingleKeyTouch);
            KeyNodeEvent.onLongKeyTouchStart.RemoveListener(OnLongKeyTouchStart);
            KeyNodeEvent.onLongKeyTouchEnd.RemoveListener(OnLongKeyTouchEnd);
            KeyNodeEvent.OnLongKeyComplete.RemoveListener(OnLongKeyComplete);
            GameEvent.OnGetGiftBox.RemoveListener(OnGetGiftBox);
        }

        /// <summary>
        /// Runs as a coroutine on this component, so the action is lost if the component stops
        /// running before the delay ends.
        /// </summary>
        public void DelayDo(System.Action action, float delaySeconds)
        {
            StartCoroutine(_DelayAction(action, delaySeconds));
        }

        private System.Collections.IEnumerator _DelayAction(System.Action action, float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            action();
        }
    }
}
