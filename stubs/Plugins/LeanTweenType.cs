// Stand-in for the tween plug-in's easing enum (the only part of the plug-in the code names).
public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad
}
