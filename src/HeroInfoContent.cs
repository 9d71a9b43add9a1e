/*
 * Tooltip content subtype adding no behaviour beyond what its base provides.
 */
using Elrizo.Legends.View.Map.Screens;

public class HeroInfoContent:TooltipContent
{
	void Start ()
	{

	}
}
