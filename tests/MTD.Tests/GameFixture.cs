using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melsatra;
using MTD.Business;
using MTD.Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MTD.Tests
{
	/// <summary>
	/// The game as the host runs it: MainScene loaded in a temp data folder, taps on the scene's
	/// handlers, and frames of simulated time.
	/// </summary>
	public class GameFixture : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "mtd-game-" + Guid.NewGuid().ToString("N"));

		public GameFixture()
		{
			Environment.SetEnvironmentVariable("MTD_DATA_PATH", Folder);
			SceneManager.Register("MainScene", () => SceneContent.Create<ProjectRoot>("ProjectRoot"));
		}

		public ProjectRoot Root { get; private set; }

		public IUserService UserService
		{
			get { return Root.UserService; }
		}

		public UserData UserData
		{
			get { return Root.UserService.UserData; }
		}

		/// <summary>
		/// Loads MainScene and runs frames until the start has booted and the loading screen is gone.
		/// </summary>
		public ProjectRoot Start()
		{
			SceneManager.LoadScene("MainScene");
			PlayerLoop.RunFrame(0.1f);
			Root = GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>();
			for (int i = 0; i < 100 && !Root.Booted; i++)
			{
				PlayerLoop.RunFrame(0.1f);
			}
			Wait(1.5f);
			return Root;
		}

		/// <summary>
		/// A started game whose tutorial is done, as a player who went through it has it.
		/// </summary>
		public ProjectRoot StartAfterTutorial()
		{
			Start();
			foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values)
			{
				userTutorial.ActionType = TutorialActionType.Finished;
				MTD.Models.UserTutorialDao.Save(userTutorial);
			}
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();
			return Start();
		}

		public void Wait(float seconds)
		{
			PlayerLoop.Run(seconds, 1f / 30f);
		}

		/// <summary>
		/// What a finger on a button does, as the host taps. False when refused.
		/// </summary>
		public bool Tap(string objectName, string method, params object[] args)
		{
			if (SceneContent.Tap(objectName, method, args) != null)
			{
				return false;
			}
			PlayerLoop.RunFrame(1f / 30f);
			return true;
		}

		/// <summary>
		/// The type names of the active panels.
		/// </summary>
		public List<string> Panels()
		{
			return SceneContent.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>())
				.Select(c => c.GetType().Name).Where(n => n.EndsWith("PanelView")).ToList();
		}

		/// <summary>
		/// Whether an active object of that name or path shows.
		/// </summary>
		public static bool Shows(string name)
		{
			return GameObject.Find(name) != null;
		}

		/// <summary>
		/// The text shown by the active object of that name.
		/// </summary>
		public string Text(string objectName)
		{
			GameObject g = GameObject.Find(objectName);
			return g == null ? null : g.GetComponent<Text>().text;
		}

		public void Dispose()
		{
			Application.Quit();
			SC.Clear();
			Directory.Delete(Folder, true);
		}
	}
}
