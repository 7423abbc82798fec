/*
 * Runs a four-track falling-note round and draws it. PlaySong takes the song sections and starts a
 * repeating Tick; each tick reads one key slot and takes KeyNodes from the pool onto a random
 * track above the screen. The nodes report back through the KeyNodeEvent listeners added in Start.
 * A play sounds that slot's instrument notes, shows effects and cat-hand animations, and raises a
 * score event. A miss ends the game, pauses every node and saves the resume slot. Once the last
 * section is created, checkKeyNodeClear waits for the pool to empty; a faster second round
 * follows, and two finished rounds win. LoadTheme must run before PlaySong because it creates the
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZObjectPools;
using EvroVan.Enumeration;
using DragonBones;
using UnityEngine.Events;
using DG.Tweening;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.VO;

namespace EvroVan.Game
{
	/// <summary>
	///     游戏逻辑,绘制游戏画面
	/// </summary>
	public class PkGame : MonoBehaviour
	{
		/// <summary>
		/// Spawn cursor: the key slot that Tick creates next. PlaySongSection sets it and Tick
		/// advances it.
		/// </summary>
		private int createKeyIndex;
		private SongSection createSection;
		private int createSectionIndex;
		private int currentLongCount;
		/// <summary>
		/// Interval between ticks and the fall time given to each new node. CreateKeyNote changes
		/// it by interpolating from startTickTime toward endTickTime across the section.
		/// </summary>
		private float currentTickTime;
		private float endTickTime;
		private List<SongSection> sections;

		private float startTickTime;

		/// <summary>
		/// Divides the section speeds, so values above 1 give shorter intervals. It is 1 in the
		/// first round and 1.15 in the second.
		/// </summary>
		private float _currentSpeedRate = 1f;
		[HideInInspector]
		public SpeedRateChangeEvent speedRateChange = new SpeedRateChangeEvent();

		/// <summary>
		/// Indexed by PlayCount in Tick. OnGetGiftBox sets an entry to -1 once that gift is
		/// collected.
		/// </summary>
		private int[] _giftPos;

		/// <summary>
		/// Set by a miss or a win. It stops later misses from being handled and blocks pausing.
		/// </summary>
		private bool _isGameOver;

		private bool _isGameRunning = false;
		private bool _isHasGiftToFall;

		private EZObjectPool _keyNodePool;
		/// <summary>
		/// Keys look like "section_key", so each slot's notes play only once, even when a Double
		/// slot makes two nodes. Cleared at the start of each section.
		/// </summary>
		private Dictionary<string, bool> _keyPlayStats;
		private KeyNode _lastCreatedKeyNode;

		/// <summary>
		/// Resume slot used by ResumeGame and PauseContinueGame. OnKeyMiss and PauseGame record it,
		/// and TickOne advances it.
		/// </summary>
		private int _lastMissedKeyIndex;
		private int _lastMissedSectionIndex;

		private Rect _screenRect;
		private float _trackWidth;

		public bool AutoPlay;

		public SpriteRenderer Background;

		public SpriteRenderer Cat;

		public GameObject CatWord;

		public UnityArmatureComponent[] CatHands;

		private bool catHasPlayFirstAnimation = false;

		public GameObject GiftBoxPrefab;

		public SpriteRenderer HitLine;
		/// <summary>
		/// Height of the hit line above the bottom of the screen. The best rank band is 0.94 units
		/// either side of it.
		/// </summary>
		private float hitPerfectPos = 4.6f;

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


		/// <summary>
		/// Spawn height: the top of the screen rect, which reaches 1.88 units past the visible top.
		/// </summary>
		private float genKeyNodeY;

		// Use this for initialization
		private void Start()
		{
			// World width is fixed at 7.5 units and height follows the aspect: aspect 0.5625 gives
			// 13.33 units and an orthographic size of 6.67.
			var screenWidth = 7.5f;
			var screenHeight = screenWidth / Camera.main.aspect;
			this._screenRect = new Rect(-screenWidth / 2, -screenHeight / 2, screenWidth,
				screenHeight + 1.88f);
			genKeyNodeY = this._screenRect.yMax;
			Camera.main.orthographicSize = screenHeight / 2;
			// Four tracks of 1.875 units each.
			this._trackWidth = screenWidth / 4f;
			this._isHasGiftToFall = false;
			this._keyPlayStats = new Dictionary<string, bool>();
			// The same listeners are removed in OnDestroy, so none stay on the static events after
			// this object is gone.
			KeyNodeEvent.OnKeyPlay.AddListener(OnKeyPlay);
			KeyNodeEvent.OnKeyMiss.AddListener(OnKeyMiss);

			KeyNodeEvent.onSingleKeyTouch.AddListener(OnSingleKeyTouch);
			KeyNodeEvent.onLongKeyTouchStart.AddListener(OnLongKeyTouchStart);
			KeyNodeEvent.onLongKeyTouchEnd.AddListener(OnLongKeyTouchEnd);
			KeyNodeEvent.OnLongKeyComplete.AddListener(OnLongKeyComplete);

			GameEvent.OnGetGiftBox.AddListener(OnGetGiftBox);

			//cat
			if (GameConfig.ShowPlayCat)
			{
				// Cat starts 3 units below its resting height; CatTransIn slides it up to yMin +
				// 1.12.
				Cat.transform.position = new Vector3(0, this._screenRect.yMin + 1.12f - 3);
				var catMesh = this.Cat.GetComponentsInChildren<MeshRenderer>();
				for (int i = 0; i < catMesh.Length; i++)
				{
					catMesh[i].material.mainTexture = CatManager.CurrentCat.PlayCatHand.texture;
				}

				Cat.sprite = CatManager.CurrentCat.PlayCatNormal;
			}
			else
			{
				Cat.gameObject.SetActive(false);
			}

			//hitLine
			HitLine.transform.position = new Vector3(0, this._screenRect.yMin + hitPerfectPos);
			// Hit line starts fully transparent until HitLineFlash shows it.
			this.HitLine.color = new Color(1,1,1,0);
		}

		public void HitLineFlash(TweenCallback callback = null)
		{
			this.HitLine.gameObject.SetActive(true);
			// Three fade-in/fade-out pulses of 0.6 s per step, 3.6 s in all, ending at 15% alpha,
			// where it stays. Then the callback runs.
			DOTween.Sequence()
				.Append(this.HitLine.DOFade(1.0f, 0.6f))
				.Append(this.HitLine.DOFade(0.0f, 0.6f))
				.Append(this.HitLine.DOFade(1.0f, 0.6f))
				.Append(this.HitLine.DOFade(0.0f, 0.6f))
				.Append(this.HitLine.DOFade(1.0f, 0.6f))
				.Append(this.HitLine.DOFade(0.15f, 0.6f))
				.AppendCallback(() =>
				{
					if (callback != null)
					{
						callback();
					}
				});
		}

		public void LoadTheme(int id)
		{
			Debug.Log("theme ~~~~~~~~~~~~~~~~~~~~~~" + id);

			var theme = ThemeManager.getThemeByID(id);
			// The theme background is created as a child of this object, and its first
			// SpriteRenderer becomes Background.
			this.Background = Instantiate(theme.PlayBackground, transform).GetComponentInChildren<SpriteRenderer>();
			// Theme art is written onto the prefab before the pool is made, so every pooled copy
			// shares it.
			var n = this.KeyNodePrefab.GetComponent<KeyNode>();
			n.longHeadTex = theme.NodeLongHead;
			n.singleHeadTex = theme.NodeSingle;
			n.tailIcon.sprite = theme.NodeLongTail;
			n.body.sprite = theme.NodeLongBody;
			// Creates the 30-object pool that CreateKeyNote, OnKeyMiss, ClearKeyNode and
			// checkKeyNodeClear all use.
			this._keyNodePool = EZObjectPool.CreateObjectPool(this.KeyNodePrefab, "KeyNode", 30, true, true, false);
		}

		public void CatTransIn(TweenCallback callback = null)
		{
			// Half-second slide up to the resting height.
			var t=this.Cat.transform.DOMoveY(this._screenRect.yMin + 1.12f,0.5f);
			// Only on the first entry do hands 0 and 3 play a greeting swing; autoback brings each
			// hand back after 0.2 s.
			if (!catHasPlayFirstAnimation)
			{
				//播放动画
				PlayCatAnimation(0, true);
				PlayCatAnimation(3, true);
			}
			t.OnComplete(() =>
			{
				if (callback != null)
				{
					callback();
				}
			});
			catHasPlayFirstAnimation = true;
		}

		public void PlaySong(SongVO song, SongPlayData songJsonData)
		{
			// Resets the round state: not over, round count 0, normal speed.
			_isGameOver = false;
			this.songInfo = song;
			this.sections = songJsonData.sections;
			this.PlayCount = 0;
			this._currentSpeedRate = 1f;
			GameEvent.OnGameStart.Invoke();
			// Starts spawning at section 0, key 0.
			this.PlaySongSection(0, 0);
			var giftPos = new List<int>();
			var lastSectionData = this.sections[this.sections.Count - 1];
			for (var i = 0; i < lastSectionData.keys.Count; i++)
			{
				var type = (KeyType)lastSectionData.keys[i];
				if (type == KeyType.Single || type == KeyType.LongStart)
				{
					giftPos.Add(i);
				}
			}
			// One entry per round, read through PlayCount. -1 never equals a key index, so these
			// entries place no gift.
			this._giftPos = new[] { -1, -1 };
		}

		private void PlaySongSection(int sectionIndex, int keyIndex)
		{
			createSectionIndex = sectionIndex;
			createSection = sections[sectionIndex];
			createKeyIndex = keyIndex;
			_keyPlayStats.Clear();
			// Section speed is milliseconds per slot. Example: speed 400 at rate 1.15 gives 0.348
			// s. It is then raised to at least GameConfig.MaxSpeedLimit.
			currentTickTime = createSection.speed / 1000f / _currentSpeedRate;
			if (currentTickTime < GameConfig.MaxSpeedLimit)
			{
				currentTickTime = GameConfig.MaxSpeedLimit;
			}

			// The end interval comes from the next section, so the pace ramps toward it; the last
			// section stays at a constant pace.
			if (sectionIndex < sections.Count - 1)
			{
				endTickTime = sections[sectionIndex + 1].speed / 1000f / _currentSpeedRate;
				if (endTickTime < GameConfig.MaxSpeedLimit)
				{
					endTickTime = GameConfig.MaxSpeedLimit;
				}
			}
			else
			{
				endTickTime = currentTickTime;
			}
			startTickTime = currentTickTime;

			// First call comes after one interval. The repeat period is fixed here, even though
			// CreateKeyNote later changes currentTickTime.
			InvokeRepeating("Tick", currentTickTime, currentTickTime);
		}

		public void ResumeGame()
		{
			this._isGameOver = false;
			// Removes every node, then respawns from the saved section and key.
			ClearKeyNode();
			PlaySongSection(_lastMissedSectionIndex, _lastMissedKeyIndex);
		}

		public void PauseContinueGame()
		{
			this._isGameOver = false;
			// Keeps the nodes already on screen and restarts spawning from the saved slot. Then it
			// restarts the last created node's movement.
			PlaySongSection(_lastMissedSectionIndex, _lastMissedKeyIndex);
			_lastCreatedKeyNode.ContinueStartMove();
		}

		public void GenOnePreviewKeyNode()
		{
			// Cleared so that only a node made by TickOne below counts as the preview.
			_lastCreatedKeyNode = null;
			// TickOne skips empty slots from the resume index until it creates a node, and moves
			// _lastMissedKeyIndex past each slot it handles.
			TickOne(_lastMissedKeyIndex);
			if (_lastCreatedKeyNode!=null) {
				var keyNode=_lastCreatedKeyNode.GetComponent<KeyNode>();
				// Moves the preview by one interval's fall and then freezes it.
				keyNode.MoveByTime(currentTickTime);
				keyNode.stopMove();
			}
		}

		private void Tick()
		{
			// Slot type at the spawn cursor.
			var nextType = (KeyType)createSection.keys[createKeyIndex];
			// Picks a random track from 0–3, re-rolling until it differs from the last created
			// node's track.
			var track = Random.Range(0, 4);
			if (_lastCreatedKeyNode != null)
			{
				while (track == _lastCreatedKeyNode.trackIndex)
				{
					track = Random.Range(0, 4);
				}
			}

			switch (nextType)
			{
				case KeyType.None:
					break;
				case KeyType.Single:
					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, createKeyIndex, 1);
					break;
				case KeyType.Double:
					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, createKeyIndex, 1);
					// The second node goes two tracks over (0↔2, 1↔3). Only the first node is
					// stored as the last created one.
					CreateKeyNote(track > 1 ? track - 2 : track + 2, nextType, createKeyIndex, 1);
					break;
				case KeyType.LongStart:
				case KeyType.BigStart:
					// Counts the LongTail slots that directly follow the start. Example: Start,
					// Tail, Tail, None gives a count of 3 and tick data [true, h1, h2]. Each h is
					// true when any instrument has a non-"0" note in that slot.
					var longTickData = new List<bool>();
					longTickData.Add(true);
					var longNoteCount = 1;
					for (var i = createKeyIndex + 1; i < createSection.keys.Count; i++)
					{
						if ((KeyType)createSection.keys[i] == KeyType.LongTail)
						{
							longNoteCount++;
							var hit = false;
							foreach (var instrument in createSection.instruments)
							{
								if (instrument.notes[i] != "0")
								{
									hit = true;
									break;
								}
							}

							longTickData.Add(hit);
						}
						else
						{
							break;
						}
					}

					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, createKeyIndex, longNoteCount);
					this._lastCreatedKeyNode.SetLongTickData(longTickData);

					// A long note covering more than three slots gets a mirrored twin on the
					// opposite track half of the time.
					if (longNoteCount > 3)
					{
						if (Random.Range(0, 100) < 50)
						{
							var tempNode = CreateKeyNote(track > 1 ? track - 2 : track + 2, nextType, createKeyIndex, longNoteCount);
							tempNode.SetLongTickData(longTickData);
						}
					}

					break;
				// Tail slots are already covered by the long node made at their start slot.
				case KeyType.LongTail:
					break;
				default:
					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, createKeyIndex, 1);
					break;
			}

			//开始掉礼包 
			if (_isHasGiftToFall && createSectionIndex == sections.Count - 1 && createKeyIndex == _giftPos[PlayCount])
			{
				var gift = Instantiate(GiftBoxPrefab).GetComponent<GiftBox>();
				gift.index = PlayCount;
				this._lastCreatedKeyNode.AddGift(gift);
			}

			// Advances the cursor. At the end of a section, it stops this schedule. It then starts
			// the next section on its own interval, or after the last section checks every 0.1 s,
			// starting after 2 s, for an empty pool.
			createKeyIndex++;
			if (createKeyIndex >= createSection.keys.Count)
			{
				CancelInvoke("Tick");
				if (createSectionIndex < sections.Count - 1)
				{
					PlaySongSection(createSectionIndex + 1, 0);
				}
				else
				{
					InvokeRepeating("checkKeyNodeClear", 2f, 0.1f);
				}
			}
		}

		/// <summary>
		/// Handles the slot at pauseCreateKeyIndex, then advances _lastMissedKeyIndex. Single,
		/// Double (one node only) and long starts return after one node; other types continue to
		/// the next slot until the section ends. Long nodes made here never get a twin.
		/// </summary>
		private void TickOne(int pauseCreateKeyIndex)
		{
			var nextType = (KeyType)createSection.keys[pauseCreateKeyIndex];
			var track = Random.Range(0, 4);
			if (_lastCreatedKeyNode != null)
			{
				while (track == _lastCreatedKeyNode.trackIndex)
				{
					track = Random.Range(0, 4);
				}
			}

			switch (nextType)
			{
				case KeyType.None:
					break;
				case KeyType.Single:
					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, pauseCreateKeyIndex, 1);
					this._lastMissedKeyIndex++;
					return;
				case KeyType.Double:
					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, pauseCreateKeyIndex, 1);
					this._lastMissedKeyIndex++;
					return;
				case KeyType.LongStart:
				case KeyType.BigStart:
					var longTickData = new List<bool>();
					longTickData.Add(true);
					var longNoteCount = 1;
					for (var i = pauseCreateKeyIndex + 1; i < createSection.keys.Count; i++)
					{
						if ((KeyType)createSection.keys[i] == KeyType.LongTail)
						{
							longNoteCount++;
							var hit = false;
							foreach (var instrument in createSection.instruments)
							{
								if (instrument.notes[i] != "0")
								{
									hit = true;
									break;
								}
							}

							longTickData.Add(hit);
						}
						else
						{
							break;
						}
					}

					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, pauseCreateKeyIndex, longNoteCount);
					this._lastCreatedKeyNode.SetLongTickData(longTickData);

					this._lastMissedKeyIndex++;
					return;
				case KeyType.LongTail:
					break;
				default:
					// Other key types create a node but still keep going to the next slot.
					this._lastCreatedKeyNode = CreateKeyNote(track, nextType, pauseCreateKeyIndex, 1);
					break;
			}

			this._lastMissedKeyIndex++;

			if (pauseCreateKeyIndex + 1 >= createSection.keys.Count)
			{
				return;
			}

			TickOne(pauseCreateKeyIndex + 1);
		}

		private void checkKeyNodeClear()
		{
			//如果对象池的对象都为null了则判定为完美完成一轮演奏
			if (this._keyNodePool.ActiveObjectCount() == 0)
			{
				CancelInvoke("checkKeyNodeClear");
				// A cleared round waits 2 more seconds before it is counted.
				Invoke("OnSongPlayComplete", 2f);
			}
		}

		private void OnSongPlayComplete()
		{
			Debug.Log("~~~~~~~~~~~~~~~~song round complete~~~~~~~~~~~~~~~~~");
			// PlayCount counts finished rounds.
			this.PlayCount++;
			if (PlayCount >= 2) //一次游戏为两轮
			{
				_isGameOver = true;
				GameEvent.OnGameWin.Invoke();
			}
			else
			{
				Debug.Log("~~~~~~~~~~~~~~~~~start next round~~~~~~~~~~~~~~~~~~~~~~");
				GameEvent.OnSongPlayComplete.Invoke();
				// Second round runs 15% faster: a 400 ms slot becomes about 348 ms.
				this._currentSpeedRate = 1.15f;
				if (speedRateChange != null)
				{
					speedRateChange.Invoke(_currentSpeedRate);
				}
				// Restarts the song from its first slot.
				PlaySongSection(0, 0);
			}
		}

		private KeyNode CreateKeyNote(int track, KeyType keyType, int keyStartIndex, int keyCount)
		{
			Debug.Log("create new keyNode");
			// X puts the node at the center of its track: −2.8125, −0.9375, 0.9375 or 2.8125. The
			// tiny z offset per key index gives overlapping nodes different depths.
			var pos = new Vector3(track*this._trackWidth-this._screenRect.width/2+this._trackWidth/2,genKeyNodeY, 0.0001f*keyStartIndex);
			//计算当前速度
			this.currentTickTime = startTickTime +
			                        (float)keyStartIndex / createSection.keys.Count * (endTickTime - startTickTime);
			// Negative, so the node moves down one TickLength per interval.
			var moveSpeed = -GameConfig.TickLength / currentTickTime;
			_keyNodePool.TryGetNextObject(pos, Quaternion.identity, out GameObject tempObj);
			var node = tempObj.GetComponent<KeyNode>();
			node.Init(keyType, track, createSectionIndex, keyStartIndex, keyCount, currentTickTime, moveSpeed);
			if (AutoPlay)
			{
				node.SetAutoPlay();
			}

			return node;
		}

		private void OnKeyPlay(KeyNode node, int sectionIndex, int keyIndex)
		{
			// Ignores repeat reports for the same slot, such as the second node of a Double.
			if (!_keyPlayStats.ContainsKey(sectionIndex + "_" + keyIndex))
			{
				this._keyPlayStats.Add(sectionIndex + "_" + keyIndex, true);
				// Effects and score only follow when at least one instrument sounds in this slot.
				var playResult = PlayNoteAtKeyIndex(sectionIndex, keyIndex);
				if (playResult)
				{
					//fx
					var hitPos = node.GetHitPos();
					int rankIndex;
					// Example: with yMin −6.67, the best band is y from −3.01 to −1.13 (rank 2).
					// Rank is 1 below that band or above it up to y = 0, and 0 at y = 0 or higher.
					if (hitPos.y < _screenRect.yMin + hitPerfectPos - 0.94f) {
						rankIndex = 1;
					}
					else if (hitPos.y >= _screenRect.yMin + hitPerfectPos - 0.94f && hitPos.y < _screenRect.yMin + hitPerfectPos + 0.94f) {
						rankIndex = 2;
					}
					else if (hitPos.y >= _screenRect.yMin + hitPerfectPos + 0.94f && hitPos.y < 0) {
						rankIndex = 1;
					}
					else {
						rankIndex = 0;
					}

					if (GameConfig.ShowPlayFX)
					{
						KeyPlayFx.transform.position = hitPos;
						KeyPlayFx.Emit(1);

						NoteFx.transform.position = hitPos;
						NoteFx.Emit(Random.Range(1, 3));

						HitRankFx.Clear();
						var sheet = HitRankFx.textureSheetAnimation;
						// The row in the texture sheet picks the rank image shown.
						sheet.rowIndex= rankIndex;
						HitRankFx.Emit(1);
					}

					//score add
					GameEvent.OnGetScore.Invoke(rankIndex + 1);
				}
			}
		}

		private void OnSingleKeyTouch(KeyNode node)
		{
			if (GameConfig.ShowPlayFX)
			{
				SingleHitGlowFx.transform.position = node.GetHitPos();
				SingleHitGlowFx.Emit(1);
			}

			if (GameConfig.ShowPlayCat)
			{
				// Cat hands are indexed by track.
				PlayCatAnimation(node.trackIndex, true);
			}
		}

		private void PlayCatAnimation(int index,bool autoback)
		{
			// Outer tracks (0, 3) use the track1 swing and inner tracks use track2. Tracks 0–1
			// return through LeftHandBack and tracks 2–3 through RightHandBack.
			var trackAnimationName = index==0||index==3?"track1_go":"track2_go";
			var handBackAnimationName = index < 2 ? "LeftHandBack" : "RightHandBack"; 
			var anim = CatHands[index].animation;
			// When the hand is already moving, the swing restarts from halfway so fast repeats
			// stay short.
			if (anim.isPlaying)
			{
				CatHands[index].animation.GotoAndPlayByProgress(trackAnimationName, 0.5f, 1);
			}
			else
			{
				CatHands[index].animation.GotoAndPlayByProgress(trackAnimationName, 0f, 1);
			}
			// Cancels any pending return so fast taps keep the hand out. Long holds pass autoback
			// false and return in OnLongKeyTouchEnd.
			CancelInvoke(handBackAnimationName);
			if (autoback)
			{
				Invoke(handBackAnimationName, 0.2f);
			}
		}

		private void LeftHandBack()
		{
			// Picks the back animation by whether the last animation name contains "1". Only hand
			// 0 is returned here.
			var back =CatHands[0].animation.lastAnimationName.IndexOf("1", System.StringComparison.Ordinal) != -1 ? "track1_back" : "track2_back";
			CatHands[0].animation.Play(back, 1);
		}

		private void RightHandBack()
		{
			// Only hand 2 is returned here.
			var back = CatHands[2].animation.lastAnimationName.IndexOf("1", System.StringComparison.Ordinal) != -1 ? "track1_back" : "track2_back";
			CatHands[2].animation.Play(back, 1);
		}

		private void OnLongKeyTouchStart(KeyNode node)
		{
			if (GameConfig.ShowPlayFX)
			{
				// Each track has its own glow, which keeps playing until the touch ends.
				LongHitGlowFxs[node.trackIndex].transform.position = node.GetHitPos();
				LongHitGlowFxs[node.trackIndex].Play();
			}

			if (GameConfig.ShowPlayCat)
			{
				Cat.sprite = CatManager.CurrentCat.PlayCatHappy;
				PlayCatAnimation(node.trackIndex, false);
			}
		}

		private void OnLongKeyTouchEnd(KeyNode node)
		{
			if (GameConfig.ShowPlayFX)
			{
				LongHitGlowFxs[node.trackIndex].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			}

			if (GameConfig.ShowPlayCat)
			{
				Cat.sprite = CatManager.CurrentCat.PlayCatNormal;
				var handBackAnimationName = node.trackIndex < 2 ? "LeftHandBack" : "RightHandBack";
				// Zero delay runs the hand return on Unity's Invoke schedule rather than at once.
				Invoke(handBackAnimationName, 0f);
			}
		}

		private void OnLongKeyComplete(KeyNode node)
		{
			if (GameConfig.ShowPlayFX)
			{
				LongCompleteFx.transform.position = node.GetHitPos();
				var mainModule = LongCompleteFx.main;
				// Effect size grows with length: keyCount 4 gives a start size of 9 and a
				// sub-emitter radius of 2.25.
				float radius = 5 + node.keyCount;
				mainModule.startSize = radius;
				var shape = LongCompleteFx.subEmitters.GetSubEmitterSystem(0).shape;
				shape.radius = radius/4;
				LongCompleteFx.Emit(1);
			}
		}

		private void OnKeyMiss(KeyNode node)
		{
			// Only the first miss is handled.
			if (_isGameOver)
			{
				return;
			}
			// Saves the missed node's start slot for ResumeGame.
			_lastMissedKeyIndex = node.keyStartIndex;
			_lastMissedSectionIndex = node.sectionIndex;
			this._isGameOver = true;
			node.BlinkIt();
			if (GameConfig.ShowPlayCat)
			{
				Cat.sprite = CatManager.CurrentCat.PlayCatSad;
			}
			// Freezes every node on screen.
			foreach (var o
				in _keyNodePool.ObjectList)
			{
				if (o.activeSelf)
				{
					o.GetComponent<KeyNode>().Pause();
				}
			}

			// Stops spawning and any pending round completion.
			CancelInvoke("Tick");
			CancelInvoke("checkKeyNodeClear");
			CancelInvoke("OnSongPlayComplete");
			EffectAudioManager.playSound(EffectSound.SingleGameLose);
			// Sends the lose event 1.5 s later, after the blink and the sound.
			DelayDo(() => { GameEvent.OnGameLose.Invoke(); }, 1.5f);
		}

		public void ClearKeyNode()
		{
			this.CancelInvoke("Tick");
			this.CancelInvoke("checkKeyNodeClear");
			this.CancelInvoke("OnSongPlayComplete");
			_lastCreatedKeyNode = null;
			// Calls Remove on every pooled object, active or not.
			foreach (var o in this._keyNodePool.ObjectList)
			{
				o.GetComponent<KeyNode>().Remove();
			}

			if (GameConfig.ShowPlayCat)
			{
				Cat.sprite = CatManager.CurrentCat.PlayCatNormal;
			}
		}

		public void OnGetGiftBox(GiftBox gift)
		{
			this._giftPos[gift.index] = -1;
		}

		private bool PlayNoteAtKeyIndex(int sectionIndex, int index)
		{
			// Sounds each instrument with a non-"0" note in this slot, using the instrument's list
			// index as the channel. Returns whether any sounded.
			var hit = false;
			var instruments = this.sections[sectionIndex].instruments;
			for (var i = 0; i < instruments.Count; i++)
			{
				var instrument = instruments[i];
				var note = instrument.notes[index];
				if (note != "0")
				{
					PlayNote(instrument.type, instrument.notes[index], i, this.sections[sectionIndex].speed);
					hit = true;
				}
			}

			return hit;
		}

		/// 播放一个噪点
		private void PlayNote(InstrumentType type, string noteData, int channel, int speed)
		{
			// The coroutine runs on this component, so it stops if this object is disabled or
			// destroyed.
			StartCoroutine(SongManager.Instance.Play(type, noteData, channel, speed));
		}

		private void PauseGameTest()
		{
			OnApplicationPause(true);
		}

		private void OnApplicationPause(bool isPause)
		{
			if (isPause)
			{
				// Pausing does nothing once the game is over or before SetGameRunningStatus(true).
				if (_isGameOver)
				{
					//游戏已经结束,暂停无效
					return;
				}
				if (!_isGameRunning) {
					return;
				}

				PauseGame();
				Debug.Log("游戏暂停");
			}
			else
			{
				//游戏恢复
				Debug.Log("游戏恢复");
			}
		}

		public void PauseGame()
		{
			// Resume point is the last created node's slot. If no node has been created yet,
			// nothing is cancelled and no pause event is sent.
			if (this._lastCreatedKeyNode)
			{
				this._lastMissedKeyIndex = _lastCreatedKeyNode.keyStartIndex;
				this._lastMissedSectionIndex = _lastCreatedKeyNode.sectionIndex;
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

		public void NetworkErrorAndStopGame()
		{
			Debug.Log("游戏停止");
			CancelInvoke("Tick");
			CancelInvoke("checkKeyNodeClear");
			CancelInvoke("OnSongPlayComplete");
			// Removes all nodes and sends the same pause event as PauseGame.
			ClearKeyNode();
			GameEvent.OnGamePause.Invoke();
		}

		public void SetGameRunningStatus(bool status) {
			this._isGameRunning = status;
		}

		private void OnDestroy()
		{
			KeyNodeEvent.OnKeyPlay.RemoveListener(OnKeyPlay);
			KeyNodeEvent.OnKeyMiss.RemoveListener(OnKeyMiss);
			KeyNodeEvent.onSingleKeyTouch.RemoveListener(OnSingleKeyTouch);
			KeyNodeEvent.onLongKeyTouchStart.RemoveListener(OnLongKeyTouchStart);
			KeyNodeEvent.onLongKeyTouchEnd.RemoveListener(OnLongKeyTouchEnd);
			KeyNodeEvent.OnLongKeyComplete.RemoveListener(OnLongKeyComplete);
			GameEvent.OnGetGiftBox.RemoveListener(OnGetGiftBox);
		}


		/// <summary>
		///     延时一定时间后执行方法
		/// </summary>
		/// <param name="action">延时后执行的方法</param>
		/// <param name="delaySeconds">延时多少</param>
		public void DelayDo(System.Action action, float delaySeconds)
		{
			// Runs on this component's coroutines, so the action is dropped if the object is
			// disabled or destroyed before the delay ends.
			StartCoroutine(_DelayAction(action, delaySeconds));
		}

		private IEnumerator _DelayAction(System.Action action, float delaySeconds)
		{
			yield return new WaitForSeconds(delaySeconds);
			action();
		}
	}

	/// <summary>
	/// Concrete UnityEvent&lt;float&gt; subclass; listeners receive the new speed rate when the
	/// second round starts.
	/// </summary>
	public class SpeedRateChangeEvent : UnityEvent<float>
	{
	}
}
