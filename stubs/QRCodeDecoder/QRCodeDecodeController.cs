// Stand-in for the QR code decoder plug-in's QRCodeDecodeController (camera through EasyWebCam, decoding through ZXing):
// no camera is present, so scanning starts and stops but no code is ever read and onQRScanFinished is not raised.
using UnityEngine;

public class QRCodeDecodeController : MonoBehaviour
{
	public delegate void QRScanFinished(string str);
	public event QRScanFinished onQRScanFinished;

	public bool isWorking { get; private set; }

	public void StartWork()
	{
		isWorking = true;
	}

	public void StopWork()
	{
		isWorking = false;
	}
}
