/*
 * Holds AdChecking lists per ad format. The constructor keeps the given list references, not
 * copies.
 */
using System.Collections.Generic;
using LanlaTix;

public class AdShowList
{
	public List<AdChecking> Banner;
	public List<AdChecking> Interstitial;
	public List<AdChecking> Video;

	public AdShowList(List<AdChecking> banner, List<AdChecking> inter, List<AdChecking> video)
	{
		Banner = banner;
		Interstitial = inter;
		Video = video;
	}
}
