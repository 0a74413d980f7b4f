/*
 * Static rule tables for a tile-descrambling puzzle: starting lifeline stock, timer length,
 * starting score, score ratios, milestone spacing, the picture each level shows, its intro text,
 * its optional reward goal and its grid size. Callers pass a level number. GetPicForLevel turns
 * that number into a picture id, and GetBlurbForLevel and GetGridForLevel (through
 * GetNumFrameReferencesForPic) key on that id. GetRewardGoalForLevel and the explicit grid cases
 * key on the raw level instead. Player progress is read from CryptoPlayerPrefs keys, and shared
 * game state is reached through CandyBase.instance, cast to Explorer11 where totalLevels or
 * freeLifelinesAvailable is needed. The class keeps no state of its own, but the methods that
 * dereference CandyBase.instance need that instance to exist before they are called.
 */
using UnityEngine; 

/// <summary>
/// Every member is static and no instance field exists, so nothing here depends on constructing a
/// GameLogic.
/// </summary>
public class GameLogic 
{
	/// <summary>
	/// Starting stock for each lifeline type, read only by GetInitialAmountOfLifeline; ZapTime and
	/// ClearHalf start at zero.
	/// </summary>
	const int _INITIAL_AMOUNT_OF_MORE_TIME = 6;
	const int _INITIAL_AMOUNT_OF_REVEAL_ONE = 4;
	const int _INITIAL_AMOUNT_OF_ZAP_TIME = 0;
	const int _INITIAL_AMOUNT_OF_SNEAK_PEEK = 4;
	const int _INITIAL_AMOUNT_OF_CLEAR_HALF = 0;
	const int _INITIAL_AMOUNT_OF_SKIP_LEVEL = 1;
	
	/// <summary>
	/// Maps a lifeline type to its starting count through a plain switch over the constants above.
	/// </summary>
	public static int GetInitialAmountOfLifeline(LifelineType lifelineType)
	{
		// Stays 0 for any enum value without a case, so an unlisted lifeline type starts with none
		// rather than failing.
		int inventory = 0;
		
		switch(lifelineType)
		{
		case LifelineType.MoreTime:
			inventory = _INITIAL_AMOUNT_OF_MORE_TIME;
			break;
		case LifelineType.RevealOne:
			inventory = _INITIAL_AMOUNT_OF_REVEAL_ONE;
			break;
		case LifelineType.ZapTime:
			inventory = _INITIAL_AMOUNT_OF_ZAP_TIME;
			break;
		case LifelineType.SneakPeek:
			inventory = _INITIAL_AMOUNT_OF_SNEAK_PEEK;
			break;
		case LifelineType.ClearHalf:
			inventory = _INITIAL_AMOUNT_OF_CLEAR_HALF;
			break;
		case LifelineType.SkipLevel:
			inventory = _INITIAL_AMOUNT_OF_SKIP_LEVEL;
			break;
		default:
			break;
		}
		
		return inventory;
	}
	
	/// <summary>
	/// Picks the timer length from fixed level bands: 1–2 give 60, 3–5 give 40, 6–10 give 50, 11–20
	/// give 60 and 21–30 give 75.
	/// </summary>
	public static float GetStartingSecondsForLevel(int level)
	{
		float startingSeconds = 0f;
		
		// Bands are tested in ascending order and do not overlap, so exactly one branch sets the
		// value; for example, level 4 fails the first test and gets 40.
		if (level >= 1 && level <= 2)
		{
			startingSeconds = 60f;
		}
		else if (level >= 3 && level <= 5)
		{
			startingSeconds = 40f;
		}
		else if (level >= 6 && level <= 10)
		{
			startingSeconds = 50f;
		}
		else if (level >= 11 && level <= 20)
		{
			startingSeconds = 60f;
		}
		else if (level >= 21 && level <= 30)
		{
			startingSeconds = 75f;
		}
		else
		{
			// Catches everything outside 1–30, so level 31 and above and also 0 or negative levels
			// all get 80 seconds.
			startingSeconds = 80f;
		}
		
		return startingSeconds;
	}
	
	/// <summary>
	/// Base score of 1000, doubled to 2000 when the premium product ID reports as purchased through
	/// CandyBase.instance.
	/// </summary>
	public static int GetStartingScore()
	{
		int startingScore = 1000;
		
		if (CandyBase.instance.IsItemPurchased("com.telvanex.explorer11.premium") == true)
		{
			startingScore *= 2;
		}
		
		return startingScore;
	}
	
	/// <summary>
	/// The level argument is not read; every level gets 0.1.
	/// </summary>
	public static float GetPenaltyRatio(int level)
	{
		return 0.1f;
	}
	
	/// <summary>
	/// The level argument is not read; every level gets 0.15.
	/// </summary>
	public static float GetRewardRatio(int level)
	{
		return 0.15f;
	}
	
	/// <summary>
	/// The level argument is not read; every level gets 0.5.
	/// </summary>
	public static float GetSaveMeRatio(int level) 
	{
		return 0.5f;
	}

	/// <summary>
	/// The level argument is not read; every level gets 0.25.
	/// </summary>
	public static float GetLifelineMoreTimeRatio(int level) 
	{
		return 0.25f;
	}

	/// <summary>
	/// The level argument is not read; every level gets 20.
	/// </summary>
	public static float GetLifelineZapTimeDuration(int level)
	{
		return 20f;
	}

	/// <summary>
	/// Takes no level and always returns 1.
	/// </summary>
	public static float GetLifelinePeekDuration()
	{
		return 1f;
	}
	
	/// <summary>
	/// Neither argument is read; every lifeline is allowed on every level.
	/// </summary>
	public static bool GetLevelAllowsLifeline(int level, LifelineType lifelineType)
	{
		return true;
	}
	
	/// <summary>
	/// Every fifth level is a milestone: 5, 10, 15 and so on. Since C# remainder keeps the sign of
	/// the dividend, 0 and negative multiples of 5 such as -5 also return true.
	/// </summary>
	public static bool GetIsLevelMilestone(int level)
	{
		return ((level % 5) == 0);
	}
	
	/// <summary>
	/// Walks down from level - 1 and returns the first milestone it meets, so the level itself
	/// never counts: level 10 gives 5, level 7 gives 5, and level 4 finds none among 3, 2 and 1.
	/// </summary>
	public static int GetLastMilestoneBeforeLevel(int level)
	{
		// Fallback when no milestone lies below: levels 1 to 5, and any level of 1 or less, return
		// 1, which is not itself a milestone.
		int result = 1;
		
		if (level > 1)
		{
			for (int i = level - 1; i > 0; i--)
			{
				if (GetIsLevelMilestone(i) == true)
				{
					result = i;
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Walks up from level + 1 and returns the first milestone found strictly below totalLevels;
	/// for example, level 12 gives 15.
	/// </summary>
	public static int GetNextMilestoneAfterLevel(int level)
	{
		// Reads totalLevels through an 'as' cast. If CandyBase.instance is not an Explorer11, the
		// cast yields null and the field access throws.
		int totalLevels = (CandyBase.instance as Explorer11).totalLevels;
		
		// Fallback value. If level is already at or past totalLevels, or no milestone lies between
		// level and totalLevels, the result is totalLevels itself. With totalLevels 300, level 297
		// checks 298 and 299, finds neither divisible by 5, and returns 300.
		int result = totalLevels;
		
		if (level < totalLevels)
		{
			for (int i = level + 1; i < totalLevels; i++)
			{
				if (GetIsLevelMilestone(i) == true)
				{
					result = i;
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Maps a level to the picture it shows. The cases form pairs that swap two ids (3↔4, 24↔99,
	/// 17↔250, 18↔236, 27↔179, 30↔194, 32↔160, 33↔157, 43↔81, 50↔153, 52↔166, 13↔165), and every
	/// other level shows the picture with its own number. Applying the mapping twice therefore
	/// returns the original level, and each pair must be edited on both sides to keep it that way.
	/// </summary>
	public static int GetPicForLevel(int level)
	{
		// Identity default, kept by the empty default case for every level not in a swap pair.
		int picForLevel = level;
		
		switch (level)
		{
			case 3:
				picForLevel = 4;
				break;
			case 4:
				picForLevel = 3;
				break;
			
			case 24:
				picForLevel = 99;
				break;
			case 99:
				picForLevel = 24;
				break;
			
			case 17:
				picForLevel = 250;
				break;
			case 250:
				picForLevel = 17;
				break;
			
			case 18:
				picForLevel = 236;
				break;
			case 236:
				picForLevel = 18;
				break;
			
			case 27:
				picForLevel = 179;
				break;
			case 179:
				picForLevel = 27;
				break;
			
			case 30:
				picForLevel = 194;
				break;
			case 194:
				picForLevel = 30;
				break;
			
			case 32:
				picForLevel = 160;
				break;
			case 160:
				picForLevel = 32;
				break;
			
			case 33:
				picForLevel = 157;
				break;
			case 157:
				picForLevel = 33;
				break;
			
			case 43:
				picForLevel = 81;
				break;
			case 81:
				picForLevel = 43;
				break;
			
			case 50:
				picForLevel = 153;
				break;
			case 153:
				picForLevel = 50;
				break;
			
			case 52:
				picForLevel = 166;
				break;
			case 166:
				picForLevel = 52;
				break;
			
			case 13:
				picForLevel = 165;
				break;
			case 165:
				picForLevel = 13;
				break;
				
			default:
				break;
		}
		
		return picForLevel;
	}
	
	/// <summary>
	/// Returns the intro text shown before a level, or an empty string. The text depends on the
	/// picture id, not on the level.
	/// </summary>
	public static string GetBlurbForLevel(int level)
	{
		// A level counts as seen if it is at or below either stored high-water mark, the highest
		// beaten or the highest lost. Seen levels skip the picture text entirely.
		bool levelBeaten = level <= CryptoPlayerPrefs.GetInt("levelHighestBeaten") || level <= CryptoPlayerPrefs.GetInt("levelHighestLost");
		
		string result = string.Empty;
		
		if (levelBeaten == false)
		{
			// Switches on the mapped picture, so swapped levels trade texts. Level 3 shows picture
			// 4 and gets the "Swift-ness" line, while level 13 shows picture 165 and gets the
			// "real hoot" line. Picture ids with no case leave result empty.
			switch (GetPicForLevel(level))
			{
			case 1:	   result = "Drag the tiles to descramble the pic!";		break;
			// Embedded \n characters split longer texts onto two lines when displayed.
			case 3: result = "No more monkeying around, let's make the game\na bit harder.";		break;
			case 4: result = "The key to this game is Swift-ness."; break;
			case 14: result = "We love our players, no bull!";		break;
			case 17: result = "This level is all about the Benjamins."; break;
			case 20: result = "Put up your Dukes!";	break;
			case 22: result = "We hope you're having a riot!";		break;
			case 34: result = "On your mark, get set...";		break;
			case 35: result = "No Color, No Cry!";		break;
			case 36: result = "You may not have one of these, but you can still\nZap Time!";		break;			
			case 47: result = "You made it to level 47, Whoopi!";		break;
			case 52: result = "Cuddly!";		break;			
			case 63: result = "Where Telvanex calls home.";		break;
			case 72: result = "Luck didn't bring you this far, skill did!";		break;			
			case 74: result = "Caution: This level may drive you nuts.";		break;
			case 98: result = "Bee sharp, this level can be tricky.";		break;
			case 105: result = "If you get stumped, use a lifeline!";		break;
			case 113: result = "Bean there, done that.";		break;
			case 122: result = "If this level gets you steamed, skip it.";		break;			
			case 138: result = "Civilization is right on the other side of this level.";		break;
			case 139: result = "I told you!";		break;			
			case 150: result = "There is nothing tranquil about this level.";		break;			
			case 158: result = "You may say this next level is both scrambled and\ndiced!";		break;
			case 165: result = "Making this game was a real hoot!";		break;
			case 179: result = "This level is for the birds!";		break;
			case 186: result = "This level will require a can-do attitude.";		break;
			case 192: result = "What being an independent app developer feels\nlike sometimes...";		break;
			case 204: result = "This level is half baked.";		break;			
			case 207: result = "Don't split yet, many more levels await.";		break;			
			case 221: result = "This next one is hard, we ain't lion.";		break;
			case 232: result = "Share this app with a friend, every-bunny enjoys\na good puzzle game";		break;
			case 234: result = "This next level is a real gem.";		break;
			case 235: result = "Beware, people have described this next level as\nreal trashy.";		break;			
			case 246: result = "This next level may give you a buzz.";		break;
			case 253: result = "Lifelines are the only supplies you need for this\nlevel.";		break;
			case 259: result = "Hats off to you for making it this far.";		break;
			case 265: result = "We hand pecked this next level";		break;
			case 274: result = "If you can't figure it out, just wing it.";		break;
			case 284: result = "Level 284! I see that you don't like to clown\naround.";		break;
			case 299: result = "Contact support with your questions and\ncomments. We're all ears";		break;
			case 300: result = "Don't forget check out our other fun apps. Tap\nthe diamond in the upper right corner";		break;
			}
		}
	
		//hack, display free lifelines available if there is no other hint
		if (result.Length == 0 && (CandyBase.instance as Explorer11).freeLifelinesAvailable == true && 
			Random.Range(0,1000) % 2 == 0 &&
			CryptoPlayerPrefs.GetInt("noAds") == 0)
		{
			// Reached only when no picture text was chosen, which includes every already-seen
			// level. All three further conditions must also hold. Unity's integer Random.Range
			// excludes its upper bound, so it draws 0–999, and the even test passes for 500 of
			// those 1000 values, about half the time. The message is therefore not stable between
			// calls for the same level.
			result = "Don't forget to claim Free Lifelines at the Store!";
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns a reward goal object for selected unseen levels and null everywhere else, so callers
	/// must handle null. Unlike the picture-keyed blurb, this switch keys on the raw level number.
	/// </summary>
	public static RewardGoal GetRewardGoalForLevel(int level)
	{	
		RewardGoal result = null;
		
		// Same seen test as GetBlurbForLevel. Once a level is at or below either high-water mark,
		// its goal is no longer offered.
		bool levelBeaten = level <= CryptoPlayerPrefs.GetInt("levelHighestBeaten") || level <= CryptoPlayerPrefs.GetInt("levelHighestLost");
		
		if (levelBeaten == false)
		{
			// Three goal classes are built here. RewardGoalUseLifeline takes a lifeline type and a
			// float. RewardGoalScore takes a lifeline type, an int and a float.
			// RewardGoalNoLifelines takes a lifeline type and an int. Each call creates a new
			// object, so callers never share an instance.
			switch (level)
			{
				// The first three goals, on levels 2, 5 and 6, are the only RewardGoalUseLifeline
				// entries; later levels use only the score and no-lifeline goal types.
				case 2: result = new RewardGoalUseLifeline(LifelineType.MoreTime, 0.5f);  break;
				case 5: result = new RewardGoalUseLifeline(LifelineType.RevealOne, 1.0f); break;
				case 6: result = new RewardGoalUseLifeline(LifelineType.SneakPeek, 1.5f); break;
				
				// For RewardGoalScore the float in this table ranges from 0.4 to 0.7, and the int
				// from 1 to 4.
				case 11: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.5f); break;
				
				case 13: result = new RewardGoalScore(LifelineType.RevealOne, 2, 0.5f); break;
				
				case 15: result = new RewardGoalNoLifelines(LifelineType.MoreTime, 2); break;
				
				case 19: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 1); break;
				
				case 21: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.55f); break;
				
				case 25: result = new RewardGoalScore(LifelineType.SkipLevel, 1, 0.65f); break;
				
				case 27: result = new RewardGoalScore(LifelineType.SneakPeek, 2, 0.65f); break;
				
				case 29: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 31: result = new RewardGoalScore(LifelineType.MoreTime, 1, 0.55f); break;
				
				case 32: result = new RewardGoalScore(LifelineType.SkipLevel, 1, 0.65f); break;
				
				case 34: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 2); break;
				
				case 39: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 41: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.45f); break;
				case 43: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.45f); break;
				
				case 44: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 46: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.5f); break;
				
				case 50: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;

				case 54: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.4f); break;
				case 55: result = new RewardGoalScore(LifelineType.SkipLevel, 1, 0.6f); break;
				
				case 57: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 2); break;
				case 59: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 2); break;

				case 62: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.55f); break;
				
				case 64: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 67: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.5f); break;
				
				case 69: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 1); break;
				
				case 75:result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 80: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.4f); break;
				
				case 85: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.4f); break;
				
				case 88: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 1); break;
				
				case 91: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.55f); break;
				
				case 92: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.45f); break;
				
				case 95: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				case 96: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				case 98: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 102: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.5f); break;
				
				case 106: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.65f); break;
				case 107: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 1); break;
				
				case 112: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.6f); break;
				
				case 117: result = new RewardGoalNoLifelines(LifelineType.MoreTime, 2); break;
				
				case 122: result = new RewardGoalScore(LifelineType.SkipLevel, 1, 0.55f); break;
				
				case 124: result = new RewardGoalScore(LifelineType.SneakPeek, 2, 0.65f); break;
				
				case 126: result = new RewardGoalScore(LifelineType.RevealOne, 2, 0.5f); break;
				
				case 129: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 1); break;
				
				case 132: result = new RewardGoalScore(LifelineType.MoreTime, 4, 0.5f); break;
				
				case 135: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 2); break;
				
				case 141: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.6f); break;
				
				case 144: result = new RewardGoalScore(LifelineType.RevealOne, 2, 0.55f); break;
				
				case 146: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.4f); break;
				
				case 149: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 2); break;
				
				case 151: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.55f); break;
				
				case 152: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.5f); break;
				
				case 159: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 2); break;
				
				case 164: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 2); break;
				
				case 169: result = new RewardGoalScore(LifelineType.MoreTime, 1, 0.45f); break;
				
				case 175: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 1); break;
				
				case 178: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 2); break;
				
				case 191: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.5f); break;
				
				case 195: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 199: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 202: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.5f); break;
				
				case 205: result = new RewardGoalScore(LifelineType.RevealOne, 2, 0.6f); break;
				
				case 209: result = new RewardGoalNoLifelines(LifelineType.SneakPeek, 1); break;
				
				case 217: result = new RewardGoalNoLifelines(LifelineType.MoreTime, 2); break;
				
				case 222: result = new RewardGoalScore(LifelineType.SkipLevel, 2, 0.65f); break;
				
				case 224: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.4f); break;
				
				case 226: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.5f); break;
				
				case 229: result = new RewardGoalNoLifelines(LifelineType.RevealOne, 2); break;
				
				case 232: result = new RewardGoalScore(LifelineType.MoreTime, 3, 0.6f); break;
				
				case 235: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.6f); break;
				
				case 242: result = new RewardGoalScore(LifelineType.SneakPeek, 2, 0.65f); break;
				
				case 244: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.6f); break;
				
				case 248: result = new RewardGoalScore(LifelineType.SneakPeek, 1, 0.65f); break;
				
				case 251: result = new RewardGoalScore(LifelineType.RevealOne, 2, 0.6f); break;
				
				case 252: result = new RewardGoalScore(LifelineType.SneakPeek, 2, 0.45f); break;
				
				case 259:result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 262: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.5f); break;
				
				case 264: result = new RewardGoalScore(LifelineType.RevealOne, 1, 0.5f); break;
				
				case 269: result = new RewardGoalNoLifelines(LifelineType.MoreTime, 2); break;
				
				case 276: result = new RewardGoalScore(LifelineType.MoreTime, 2, 0.6f); break;
				
				case 282: result = new RewardGoalScore(LifelineType.SkipLevel, 2, 0.7f); break;
				
				case 291: result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 1); break;
				
				case 295: result = new RewardGoalScore(LifelineType.RevealOne, 2, 0.5f); break;
				
				case 299:result = new RewardGoalNoLifelines(LifelineType.SkipLevel, 2); break;
				
				
				// Levels not listed, including 1, 3, 4 and all above 299, fall through with result
				// still null.
				default:
					break;
			}
		}
	
		return result;
	}
	
	/// <summary>
	/// Returns a two-element array holding the grid size for a level's tile puzzle. Levels 1–20
	/// have fixed sizes; any other level derives its size from how many frame references its mapped
	/// picture has.
	/// </summary>
	public static int[] GetGridForLevel(int level)
	{
		int[] grid = new int[2];

		//Hacks to get the picture and array in compliance (frames on pics, etc)
		int numFrames = GetNumFrameReferencesForPic(GetPicForLevel(level));
		
		// Switches on the raw level, not on the picture. Level 3 gets its own 3 and 2 entry here
		// even though it shows picture 4, and level 17 gets 4 and 3 without consulting picture
		// 250.
		switch (level)
		{
		// Smallest grid, used only by the first level: 2 by 2.
		case 1:
			grid[0] = 2;
			grid[1] = 2;
			break;
		case 2: //Soup
			grid[0] = 3;
			grid[1] = 2;
			break;
		case 3: //Butterfly Complex frame
			grid[0] = 3;
			grid[1] = 2;
			break;
		case 4: //Train complex frame
			grid[0] = 3;
			grid[1] = 3;
			break;
		case 5: //Parking meter
			grid[0] = 3;
			grid[1] = 2;
			break;
		case 6: //Multishape Arrow
			grid[0] = 3;
			grid[1] = 3;
			break;
		case 7: //Open book
			grid[0] = 3;
			grid[1] = 3;
			break;
		case 8: //Mickey Mouse, complex frame
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 9: //Pie
			grid[0] = 3;
			grid[1] = 3;
			break;
		case 10://Rocketship
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 11: //Balloon and Clouds
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 12: //Tennis shoe
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 13: //Diamond Game Pic
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 14: //Hot Air Balloon
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 15: //Burger on a Plate
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 16: //Horse
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 17: //Log Cabin
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 18: //Rocking Horse
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 19: //Sunset Palm Trees
			grid[0] = 4;
			grid[1] = 3;
			break;
		case 20: //Paintbrush
			grid[0] = 4;
			grid[1] = 3;
			break;
		default:
			// Frame count 0 gives 4 and 3, while counts 1 and 2 both give 4 and 4.
			// GetNumFrameReferencesForPic only returns 0, 1 or 2, so one of these branches always
			// sets the grid. For example, level 21 shows picture 21 with count 2 and gets 4 and 4,
			// and level 24 shows picture 99 with count 0 and gets 4 and 3.
			if (numFrames == 0)
			{
				grid[0] = 4;
				grid[1] = 3;
			}
			else if (numFrames == 1)
			{
				grid[0] = 4;
				grid[1] = 4;
			}
			else if (numFrames == 2)
			{
				grid[0] = 4;
				grid[1] = 4;
			}
			break;
		}
	
		// The array is new on each call, so a caller may modify it without affecting other calls.
		return grid;
	}
	
	/// <summary>
	/// Lookup table from picture id to its frame-reference count, always 0, 1 or 2. GetGridForLevel
	/// uses it for levels above 20, where it is the sole input that picks the grid shape.
	/// </summary>
	public static int GetNumFrameReferencesForPic(int levelPic)
	{
		// Stays 0 for any id without a case, such as ids above 300 or 0 and below. Such pictures
		// are then treated like frameless ones and get the 4 by 3 grid.
		int numFrames = 0;
		
		switch(levelPic)
		{
			// Entries run contiguously from id 1; the ids for levels 1–20 are listed, but
			// GetGridForLevel does not read their counts because those levels have fixed grids.
			case 1:    numFrames = 2; break;
			case 2:    numFrames = 2; break;//Soup
			case 3:    numFrames = 1; break;//Butterfly
			case 4:    numFrames = 2; break;//Train
			case 5:    numFrames = 0; break;//Parking meter
			case 6:    numFrames = 1; break;//Arrow
			case 7:    numFrames = 1; break;//Open book
			case 8:    numFrames = 2; break;//Mickey Mouse
			case 9:    numFrames = 0; break;//Pie
			case 10:   numFrames = 2; break;//Rocketship
			case 11:   numFrames = 2; break;//Balloon and Clouds
			case 12:   numFrames = 1; break;//Tennis shoe
			case 13:   numFrames = 0; break;//Diamond Board
			case 14:   numFrames = 1; break;//Modern Diamond
			case 15:   numFrames = 2; break;//Burger on a Plate
			case 16:   numFrames = 2; break;//Horse
			case 17:   numFrames = 0; break;//Log Cabin
			case 18:   numFrames = 0; break;//Rocking Horse
			case 19:   numFrames = 2; break;//Sun set Palm
			case 20:   numFrames = 1; break;//Paintbrush
			
			// From here on, each count directly decides the grid of the level showing that
			// picture, so changing one entry changes that level's grid shape.
			case 21:   numFrames = 2; break;
			case 22:   numFrames = 1; break;
			case 23:   numFrames = 2; break;
			case 24:   numFrames = 0; break;
			case 25:   numFrames = 1; break;
			case 26:   numFrames = 1; break;
			case 27:   numFrames = 0; break;
			case 28:   numFrames = 2; break;
			case 29:   numFrames = 2; break;
			case 30:   numFrames = 0; break;
			case 31:   numFrames = 2; break;
			case 32:   numFrames = 0; break;
			case 33:   numFrames = 0; break;
			case 34:   numFrames = 1; break;
			case 35:   numFrames = 2; break;
			case 36:   numFrames = 1; break;
			case 37:   numFrames = 2; break;
			case 38:   numFrames = 1; break;
			case 39:   numFrames = 1; break;
			case 40:   numFrames = 2; break;
			case 41:   numFrames = 2; break;
			case 42:   numFrames = 2; break;
			case 43:   numFrames = 0; break;
			case 44:   numFrames = 2; break;
			case 45:   numFrames = 2; break;
			case 46:   numFrames = 1; break;
			case 47:   numFrames = 2; break;
			case 48:   numFrames = 2; break;
			case 49:   numFrames = 1; break;
			case 50:   numFrames = 0; break;
			case 51:   numFrames = 1; break;
			case 52:   numFrames = 0; break;
			case 53:   numFrames = 1; break;
			case 54:   numFrames = 2; break;
			case 55:   numFrames = 0; break;
			case 56:   numFrames = 0; break;
			case 57:   numFrames = 2; break;
			case 58:   numFrames = 0; break;
			case 59:   numFrames = 2; break;
			case 60:   numFrames = 0; break;
			case 61:   numFrames = 0; break;
			case 62:   numFrames = 2; break;
			case 63:   numFrames = 1; break;
			case 64:   numFrames = 0; break;
			case 65:   numFrames = 2; break;
			case 66:   numFrames = 2; break;
			case 67:   numFrames = 0; break;
			case 68:   numFrames = 1; break;
			case 69:   numFrames = 1; break;
			case 70:   numFrames = 1; break;
			case 71:   numFrames = 2; break;
			case 72:   numFrames = 0; break;
			case 73:   numFrames = 2; break;
			case 74:   numFrames = 0; break;
			case 75:   numFrames = 2; break;
			case 76:   numFrames = 1; break;
			case 77:   numFrames = 2; break;
			case 78:   numFrames = 0; break;
			case 79:   numFrames = 0; break;
			case 80:   numFrames = 2; break;
			case 81:   numFrames = 2; break;
			
			// The ids in the level-swap pairs appear in this table under their own picture id. For
			// example, 81 has a count of 2 and is read when level 43 is played, because level 43
			// shows picture 81.
			case 82:   numFrames = 0; break;
			case 83:   numFrames = 1; break;
			case 84:   numFrames = 0; break;
			case 85:   numFrames = 2; break;
			case 86:   numFrames = 0; break;
			case 87:   numFrames = 0; break;
			case 88:   numFrames = 2; break;
			case 89:   numFrames = 0; break;
			case 90:   numFrames = 2; break;
			case 91:   numFrames = 0; break;
			case 92:   numFrames = 2; break;
			case 93:   numFrames = 0; break;
			case 94:   numFrames = 2; break;
			case 95:   numFrames = 0; break;
			case 96:   numFrames = 0; break;
			case 97:   numFrames = 1; break;
			case 98:   numFrames = 1; break;
			case 99:   numFrames = 0; break;
			case 100:  numFrames = 0; break;
			case 101:  numFrames = 0; break;
			case 102:  numFrames = 2; break;
			case 103:  numFrames = 2; break;
			case 104:  numFrames = 0; break;
			case 105:  numFrames = 0; break;
			case 106:  numFrames = 2; break;
			case 107:  numFrames = 0; break;
			case 108:  numFrames = 1; break;
			case 109:  numFrames = 2; break;
			case 110:  numFrames = 0; break;
			case 111:  numFrames = 2; break;
			case 112:  numFrames = 0; break;
			case 113:  numFrames = 1; break;
			case 114:  numFrames = 2; break;
			case 115:  numFrames = 0; break;
			case 116:  numFrames = 1; break;
			case 117:  numFrames = 2; break;
			case 118:  numFrames = 0; break;
			case 119:  numFrames = 2; break;
			case 120:  numFrames = 0; break;
			case 121:  numFrames = 2; break;
			case 122:  numFrames = 1; break;
			case 123:  numFrames = 0; break;
			case 124:  numFrames = 2; break;
			case 125:  numFrames = 0; break;
			
			case 126:  numFrames = 0; break;
			case 127:  numFrames = 2; break;
			case 128:  numFrames = 0; break;
			case 129:  numFrames = 0; break;
			case 130:  numFrames = 2; break;
			case 131:  numFrames = 1; break;
			case 132:  numFrames = 2; break;
			case 133:  numFrames = 2; break;
			case 134:  numFrames = 2; break;
			case 135:  numFrames = 0; break;
			case 136:  numFrames = 2; break;
			case 137:  numFrames = 0; break;
			case 138:  numFrames = 1; break;
			case 139:  numFrames = 1; break;
			case 140:  numFrames = 0; break;
			case 141:  numFrames = 0; break;
			case 142:  numFrames = 0; break;
			case 143:  numFrames = 1; break;
			case 144:  numFrames = 0; break;
			case 145:  numFrames = 1; break;
			case 146:  numFrames = 0; break;
			case 147:  numFrames = 1; break;
			case 148:  numFrames = 0; break;
			case 149:  numFrames = 0; break;
			case 150:  numFrames = 1; break;
			case 151:  numFrames = 0; break;
			case 152:  numFrames = 0; break;
			case 153:  numFrames = 2; break;
			case 154:  numFrames = 0; break;
			case 155:  numFrames = 0; break;
			case 156:  numFrames = 0; break;
			case 157:  numFrames = 2; break;
			case 158:  numFrames = 0; break;
			case 159:  numFrames = 0; break;
			case 160:  numFrames = 2; break;
			case 161:  numFrames = 1; break;
			case 162:  numFrames = 0; break;
			case 163:  numFrames = 0; break;
			case 164:  numFrames = 0; break;
			case 165:  numFrames = 2; break;
			case 166:  numFrames = 2; break;
			case 167:  numFrames = 0; break;
			case 168:  numFrames = 1; break;
			case 169:  numFrames = 1; break;
			
			case 170:  numFrames = 1; break;
			case 171:  numFrames = 0; break;
			case 172:  numFrames = 0; break;
			case 173:  numFrames = 1; break;
			case 174:  numFrames = 0; break;
			case 175:  numFrames = 2; break;
			case 176:  numFrames = 1; break;
			case 177:  numFrames = 1; break;
			case 178:  numFrames = 1; break;
			case 179:  numFrames = 1; break;
			case 180:  numFrames = 1; break;
			case 181:  numFrames = 1; break;
			case 182:  numFrames = 0; break;
			case 183:  numFrames = 1; break;
			case 184:  numFrames = 0; break;
			case 185:  numFrames = 0; break;
			case 186:  numFrames = 0; break;
			case 187:  numFrames = 1; break;
			case 188:  numFrames = 1; break;
			case 189:  numFrames = 0; break;
			case 190:  numFrames = 1; break;
			case 191:  numFrames = 2; break;
			case 192:  numFrames = 1; break;
			case 193:  numFrames = 0; break;
			case 194:  numFrames = 2; break;
			case 195:  numFrames = 0; break;
			case 196:  numFrames = 0; break;
			case 197:  numFrames = 2; break;
			case 198:  numFrames = 0; break;
			case 199:  numFrames = 2; break;
			case 200:  numFrames = 1; break;
			case 201:  numFrames = 0; break;
			case 202:  numFrames = 2; break;
			case 203:  numFrames = 0; break;
			case 204:  numFrames = 0; break;
			case 205:  numFrames = 0; break;
			case 206:  numFrames = 0; break;
			case 207:  numFrames = 0; break;
			case 208:  numFrames = 1; break;
			case 209:  numFrames = 1; break;
			case 210:  numFrames = 1; break;
			
			case 211:  numFrames = 2; break;
			case 212:  numFrames = 1; break;
			case 213:  numFrames = 0; break;
			case 214:  numFrames = 1; break;
			case 215:  numFrames = 1; break;
			case 216:  numFrames = 0; break;
			case 217:  numFrames = 1; break;
			case 218:  numFrames = 0; break;
			case 219:  numFrames = 0; break;
			case 220:  numFrames = 0; break;
			case 221:  numFrames = 1; break;
			case 222:  numFrames = 0; break;
			case 223:  numFrames = 2; break;
			case 224:  numFrames = 1; break;
			case 225:  numFrames = 0; break;
			case 226:  numFrames = 2; break;
			case 227:  numFrames = 1; break;
			case 228:  numFrames = 0; break;
			case 229:  numFrames = 1; break;
			case 230:  numFrames = 0; break;
			case 231:  numFrames = 0; break;
			case 232:  numFrames = 1; break;
			case 233:  numFrames = 0; break;
			case 234:  numFrames = 0; break;
			case 235:  numFrames = 0; break;
			case 236:  numFrames = 2; break;
			case 237:  numFrames = 0; break;
			case 238:  numFrames = 0; break;
			case 239:  numFrames = 2; break;
			case 240:  numFrames = 1; break;
			case 241:  numFrames = 0; break;
			case 242:  numFrames = 0; break;
			case 243:  numFrames = 0; break;
			case 244:  numFrames = 1; break;
			case 245:  numFrames = 0; break;
			case 246:  numFrames = 0; break;
			case 247:  numFrames = 0; break;
			case 248:  numFrames = 1; break;
			case 249:  numFrames = 2; break;
			case 250:  numFrames = 2; break;
			case 251:  numFrames = 1; break;
			
			case 252:  numFrames = 0; break;
			case 253:  numFrames = 0; break;
			case 254:  numFrames = 0; break;
			case 255:  numFrames = 2; break;
			case 256:  numFrames = 1; break;
			case 257:  numFrames = 0; break;
			case 258:  numFrames = 2; break;
			case 259:  numFrames = 1; break;
			case 260:  numFrames = 0; break;
			case 261:  numFrames = 1; break;
			case 262:  numFrames = 0; break;
			case 263:  numFrames = 2; break;
			case 264:  numFrames = 0; break;
			case 265:  numFrames = 0; break;
			case 266:  numFrames = 1; break;
			case 267:  numFrames = 1; break;
			case 268:  numFrames = 2; break;
			case 269:  numFrames = 1; break;
			case 270:  numFrames = 0; break;
			case 271:  numFrames = 1; break;
			case 272:  numFrames = 0; break;
			case 273:  numFrames = 1; break;
			case 274:  numFrames = 0; break;
			case 275:  numFrames = 1; break;
			case 276:  numFrames = 0; break;
			case 277:  numFrames = 1; break;
			case 278:  numFrames = 0; break;
			case 279:  numFrames = 0; break;
			case 280:  numFrames = 2; break;
			case 281:  numFrames = 0; break;
			case 282:  numFrames = 2; break;
			case 283:  numFrames = 0; break;
			case 284:  numFrames = 0; break;
			case 285:  numFrames = 2; break;
			case 286:  numFrames = 0; break;
			case 287:  numFrames = 0; break;
			case 288:  numFrames = 0; break;
			case 289:  numFrames = 1; break;
			case 290:  numFrames = 0; break;
			case 291:  numFrames = 1; break;
			case 292:  numFrames = 0; break;
			case 293:  numFrames = 0; break;
			case 294:  numFrames = 1; break;
			case 295:  numFrames = 0; break;
			case 296:  numFrames = 0; break;
			case 297:  numFrames = 0; break;
			case 298:  numFrames = 0; break;
			case 299:  numFrames = 1; break;
			// Last listed id. A level numbered above 300 maps to its own number and falls to the
			// zero default.
			case 300:  numFrames = 0; break;
		}
		
		return numFrames;
	}
}
