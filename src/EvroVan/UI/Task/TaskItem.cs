/*
 * Shows one task row and handles its buttons. UpdateData copies a TaskResource into the row and
 * shows the receive, go or done button according to its state. ReceiveBtnClick then flies 16 coin
 * particles toward the stored target and tells the task service to finish the task. Each particle
 * that reaches the target punches the home screen's coin icon.
 */
using System;
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using EvroVan.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Task
{
	public class TaskItem : MonoBehaviour
	{
		public string actionPath;
		private int currentProgress;
		private string description;
		public GameObject doneBtn;
		public GameObject goBtn;
		private int id;
		public GameObject progress;
		public GameObject receiveBtn;
		private int rewardId;
		public GameObject rewardText;
		private TaskState state;
		public GameObject taskName;
		private string title;
		private int totalProgress;
		public GameObject coin;
		private GameObject target;
		public ParticleFlyToTarget coins;
		/// <summary>
		/// Static and set again in every row's Awake, so all rows share one service.
		/// </summary>
		private static ITaskService taskService;

		private void Awake()
		{
			taskService = Facade.TaskService;
		}

		private void Start()
		{
			coins.OnParticleFlyComplete.AddListener(() =>
			{
				Debug.Log("target消失");
			});

			coins.OnParticleEnter.AddListener(() =>
			{
				var home = FindObjectOfType<Home.Home>();
				// Completing any running tween first keeps repeated punches from stacking.
				home.coinIcon.transform.DOKill(true);
				home.coinIcon.transform.DOPunchScale(Vector3.one * 0.5f, 0.15f, 1);
			});
		}

		public void UpdateData(TaskResource data, GameObject target)
		{
			this.target = target;
			id = data.id;
			state = data.state;
			Debug.Log(data.state);
			actionPath = data.actionPath;
			taskName.GetComponentInChildren<Text>().text = data.title;
			progress.GetComponentInChildren<Text>().text = data.currentProgress + "/" + data.totalProgress;
			rewardText.GetComponentInChildren<Text>().text = "" + data.reward.count;
			receiveBtn.SetActive(state == TaskState.Finish);
			goBtn.SetActive(state == TaskState.Unfinished);
			doneBtn.SetActive(state == TaskState.AlreadyObtained);
			// The task with id 2 never shows the go button.
			if (id == 2)
			{
				goBtn.SetActive(false);
			}
		}

		public void ReceiveBtnClick()
		{
			Debug.Log("领取奖励");
			// Needs UpdateData to have set target first.
			coins.burst(16, coin.transform.position, target.transform.position);
			EffectAudioManager.playSound(EffectSound.GameOverGetCoinByAd);
			taskService.FinishTaskAndReceiveReward(id); // 已经领取奖励
		}

		public void GoBtnClick()
		{
			// Only the "sign" action opens a window; any other path does nothing.
			if (actionPath == "sign")
			{
				WindowManager.Show("Sign", 0.6f, -1f);
			}
		}

		/// <summary>
		/// Returns the id of the item passed in, not the id of this row.
		/// </summary>
		public int GetTaskItemId(TaskItem item)
		{
			return item.id;
		}
	}

	[Serializable]
	public class TaskResource
	{
		public string actionPath;
		public ActionType actionType;
		public int currentProgress;
		public string description;
		public int id;
		public TaskState state;
		public Model.Reward reward;
		public int rewardId;
		public string title;
		public int totalProgress;
	}
}
