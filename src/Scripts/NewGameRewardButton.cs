/*
 * Drives a free-stuff button that promotes another app chosen by RewardType. Parallel switches map
 * the type to a title, a description, a store id and an analytics name. NONE and any type without
 * a case give empty strings. UpdateGameOfferButton writes the texts into whichever Text fields are
 * assigned. CallbackFenleTraOffers handles the click: it logs it and then opens a store page or
 * shows a no-internet popup. All four switches need a case when a type is added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

[RequireComponent(typeof(Button))]
public class NewGameRewardButton : FreeButton
{
	public Text ButtonTitle;
	public Text ButtonDescription;
	/// <summary>
	/// Selects every string this button shows and the store page it opens; NONE makes the button do
	/// nothing but the analytics check.
	/// </summary>
	public PlatformOfferRewardsManager.REWARDTYPE RewardType;
	public Text RewardText;
    
    
	/// <summary>
	/// Called by OffersPanelContent.RefreshLayout for GAME_REWARD buttons. Unassigned Text fields
	/// are skipped, so a prefab can omit any of them. NONE leaves all texts as they are.
	/// </summary>
	public override void UpdateGameOfferButton ()
	{
		if (RewardType != PlatformOfferRewardsManager.REWARDTYPE.NONE) {
			if (ButtonTitle != null) {
				ButtonTitle.text = GetRewardTitle ();
			}
			if (ButtonDescription != null) {
				ButtonDescription.text = GetRewardDescription ();
			}
			if (RewardText != null) {
				// AddCommas formats the APP_BONUS_CREDIT constant with thousands separators, so
				// every type shows the same amount.
				RewardText.text = TALNETRO.Conversion.AddCommas (ExclusiveConstants.APP_BONUS_CREDIT);
			}
		}
	}
    
	/// <summary>
	/// The early NONE return and the empty default give the same result, so an unmatched type
	/// leaves the title blank.
	/// </summary>
	private string GetRewardTitle ()
	{
		if (RewardType == PlatformOfferRewardsManager.REWARDTYPE.NONE) {
			return string.Empty;
		}
        
		string title = string.Empty;
        
		switch (RewardType) {
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME:
			title = "Try out the original Big Time";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE:
			title = "Try out Double Double";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES:
			title = "Try out Towering Tiles";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW:
			title = "Try out Octa Glow";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES:
			title = "Try more games";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL:
			title = "Try out Blissful Blobs";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST:
			title = "Try out Counter Quest";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL:
			title = "Try out Jazz Ball";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE:
			title = "Try out Brain Battle";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN:
			title = "Try out Perfect Pose";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH:
			title = "Try out Super Slash";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SOLITAIRE:
			title = "Try out Solitaire";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_HEXAGLOW:
			title = "Try out Hexa Glow";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_FREECELL:
			title = "Try out FreeCell";
			break;
		}
        
		return title;
	}
    
	/// <summary>
	/// Same mapping as GetRewardTitle for the subtitle; an unmatched type gives an empty
	/// description.
	/// </summary>
	private string GetRewardDescription ()
	{
		if (RewardType == PlatformOfferRewardsManager.REWARDTYPE.NONE) {
			return string.Empty;
		}
        
		string description = string.Empty;
        
		switch (RewardType) {
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME:
			description = "15 games in 1 plus fun slots";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE:
			description = "A fun number game";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES:
			description = "Get started stacking!";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW:
			description = "An endless puzzler";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES:
			description = "New fun ways to play!";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL:
			description = "How good is your shot?";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST:
			description = "Looking for an adventure?";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL:
			description = "Remembering the classic";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE:
			description = "How smart are you?";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN:
			description = "Fun mannequin challenge!";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH:
			description = "Fruit Frenzy + Cash!";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SOLITAIRE:
			description = "Enjoy the classic!";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_HEXAGLOW:
			description = "An endless puzzler!";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_FREECELL:
			description = "Forever a favorite!";
			break;
		}
        
		return description;
	}
    
	/// <summary>
	/// Gives the store id that CallbackFenleTraOffers opens. The more-games type maps to an empty
	/// id, as does any type without a case, which sends the click to the MoreGames branch instead
	/// of a single app page.
	/// </summary>
	private string GetRewardStoreID ()
	{
		if (RewardType == PlatformOfferRewardsManager.REWARDTYPE.NONE) {
			return string.Empty;
		}
        
		string id = string.Empty;
        
		switch (RewardType) {
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME:
			id = "com.fenletra.bigtime";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE:
			id = "com.fenletra.doubledouble";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES:
			id = "com.fenletra.toweringtiles";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW:
			id = "com.fenletra.tenten";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES:
			id = string.Empty;
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL:
			id = "com.fenletra.basketball";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST:
			id = "com.fenletra.counterquest";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL:
			id = "com.fenletra.jazzball";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE:
			id = "com.fenletra.brainbattle";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN:
			id = "com.fenletra.mannequin";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH:
			id = "com.fenletra.superslash";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SOLITAIRE:
			id = "com.fenletra.solitaire";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_HEXAGLOW:
			// This id comes from a shared constant rather than a literal.
			id = Constants.HEXAGLOW_ANDROID_ID;
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_FREECELL:
			id = "com.fenletra.freecell";
			break;
		}
        
		return id;
	}
    
	/// <summary>
	/// The analytics event is sent before any check, so offline clicks are still counted. When a
	/// type is set and the device is online, a non-empty id opens that app's store page through the
	/// AppstoreHandler singleton. An empty id opens the general more-games page. When offline, the
	/// no-internet popup is shown with BUTTON_NUM.NONE and no callback.
	/// </summary>
	public void CallbackFenleTraOffers ()
	{
          
		RecordButtonClicked ();

		if (RewardType != PlatformOfferRewardsManager.REWARDTYPE.NONE) {
			if (NetworkCommunication.Instance.isOnline) {
				string id = GetRewardStoreID ();
				if (id != string.Empty) {
					Singleton<AppstoreHandler>.Instance.openAppInStore (id);
					// Only the single-app branch records this offer event; the more-games branch
					// does not.
					Analytics.CustomEvent ("Free Stuff", new System.Collections.Generic.Dictionary<string ,object> () {
						{ "Type", "Offer" },
						{ "Action", "Get TALNETRO Game" }
					});
				} else {
					OpenAppStore.MoreGames ("YOUR_APP_STORE_ID", "com.fenletra.letsleap");
				}
			} else {
				ForegroundManager.Instance.OpenPopupSpecial (POPUP.NO_INTERNET,
				                                             Constants.GetSpecialInfo ("no_internet"),
				                                             null,
				                                             null,
				                                             null, 
				                                             null,
				                                             TextAnchor.UpperCenter,
				                                             BUTTON_NUM.NONE);
			}
		}
	}

	/// <summary>
	/// Sends one event with a readable name, which for some types differs from the title text. NONE
	/// or an unlisted type leaves the name empty and sends nothing.
	/// </summary>
	private void RecordButtonClicked ()
	{
		string name = string.Empty;
		switch (RewardType) {
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME:
			name = "Big Time";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE:
			name = "Double Double";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES:
			name = "Towering Tiles";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW:
			name = "Octa Glow";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES:
			name = "More Games";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL:
			name = "Blissful Blobs";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST:
			name = "Counter Quest";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL:
			name = "Jazz Ball";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE:
			name = "Brain Battle";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN:
			name = "Mannequin Challenge";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH:
			name = "Super Slash";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SOLITAIRE:
			name = "Solitaire";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_HEXAGLOW:
			name = "HexaGlow";
			break;
		case PlatformOfferRewardsManager.REWARDTYPE.OPEN_FREECELL:
			name = "FreeCell";
			break;
		}
        
		if(name!=string.Empty){
			Analytics.CustomEvent ("New Game Button Clicked", new System.Collections.Generic.Dictionary<string ,object> () {
				{ "Name", name }		
			});
		}
	}
}
