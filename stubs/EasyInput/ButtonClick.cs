// Stand-in for the EasyInput plug-in's button click; none arrives here.
namespace EasyInput.Core
{
	public class ButtonClick
	{
		public EasyInputHelper.MouseButtons button;
	}
}
