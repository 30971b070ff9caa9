// Stand-in for the native permission bridge's capture device kind.
public enum AVCaptureType
{
	Video
}
