using UnityEngine;

namespace TALNETRO.MiniGame
{
	/// <summary>
	/// Joins Let's Leap (LLManager, PlayerController, BlockSpawner) to the platform (TalnetroMiniGameManager).
	/// </summary>
	public class GameManager : TalnetroMiniGameManager
	{
		private const string TICKET_EVENT = "-Ticket";

		private int _tutorialStepBegun = -1;

		#region Platform Events
		public override void StartGame()
		{
			_pureScoreTicketEvent = PlatformPanelManager.Instance.gameInfo.ScoreEventID;
			_tutorialStepBegun = -1;
			base.StartGame();
			Singleton<LLManager>.Instance.Reset();
			Singleton<LLManager>.Instance.StartGame();
		}

		public override void RestartGame()
		{
			_tutorialStepBegun = -1;
			base.RestartGame();
			Singleton<LLManager>.Instance.Reset();
			Singleton<LLManager>.Instance.StartGame();
		}

		public override void QuitGame()
		{
			base.QuitGame();
			Singleton<LLManager>.Instance.Reset();
			// the round's HUD goes with the round (a new round shows it again: TalnetroMiniGameManager.ShowTutorialOrChallenge)
			ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
		}

		public override void PauseGame(bool isPause)
		{
			base.PauseGame(isPause);
			if (isPause)
			{
				Singleton<LLManager>.Instance.OnPause();
			}
			else
			{
				Singleton<LLManager>.Instance.OnResume();
			}
		}

		public override void GameOver()
		{
			base.GameOver();
			StartCoroutine(End());
		}
		#endregion

		#region Game Hooks
		public void GameUpdate()
		{
			if (InteractionAllowed() && Tapped())
			{
				Singleton<PlayerController>.Instance.Jump();
			}
		}

		public void IncreaseScore(int value, Vector3 position)
		{
			base.IncreaseScore(value);
			AwardScoreTicketEvent();
		}

		// A ticket pickup reached the player.
		public void CollectTicket(Vector3 position)
		{
			AwardTicketEvent(PlatformPanelManager.Instance.gameInfo.IdAsString + TICKET_EVENT, position, true);
		}

		public void CharacterChanged()
		{
			_currentCharacterIndex = (int)PlayerProfile.currentCharacter;
			Singleton<PlayerController>.Instance.SetCharacter(_currentCharacterIndex);
		}

		public void GameOverCleanUp()
		{
			Singleton<BlockSpawner>.Instance.restackItem.SetActive(false);
			Singleton<BlockSpawner>.Instance.TicketPool.DespawnAll();
		}

		public void MainMenuUpdateEffect()
		{
			// The round behind the menus stays as it is; Let's Leap has no menu effect.
		}

		public void AwardSpecialCurrency()
		{
			// Let's Leap has no special (hint) currency.
		}
		#endregion

		#region Tutorial
		public void StartTutorial()
		{
			BeginTutorialStep();
		}

		public void SetUpNextTutorialStep()
		{
			BeginTutorialStep();
		}

		public bool TutorialStepComplete()
		{
			return Singleton<LLManager>.Instance.CheckTutorialStep(PlatformPanelManager.Instance.tutorialStep);
		}

		public void TutorialCompletedSuccessfully()
		{
			Singleton<LLManager>.Instance.CompleteTutorial();
		}

		public void ForceGameFeaturesForTutorial()
		{
			// Every tutorial step is driven by LLManager; nothing to force.
		}

		private void BeginTutorialStep()
		{
			int step = PlatformPanelManager.Instance.tutorialStep;
			if (step > _tutorialStepBegun)
			{
				_tutorialStepBegun = step;
				Singleton<LLManager>.Instance.BeginTutorialStep(step);
			}
		}
		#endregion

		private bool Tapped()
		{
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
			{
				return true;
			}
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					return true;
				}
			}
			return false;
		}
	}
}
