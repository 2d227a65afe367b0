// Stand-in for the UI toolkit's (NGUI) UISlider: a progress bar the user drags.
public class UISlider : UIProgressBar
{
}
