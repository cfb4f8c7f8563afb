// Stand-in for the QR code asset's controllers (global namespace): encoding answers with a blank texture; there
// is no camera, so decoding reports a result only when SimulateScan is called while the decoder is working.
using UnityEngine;

public class QRCodeEncodeController : MonoBehaviour
{
	public delegate void QREncodeFinished(Texture2D tex);
	public event QREncodeFinished onQREncodeFinished;

	public string LastEncoded { get; private set; }

	// Returns 0 when encoded (the texture is a blank placeholder), -1 for empty content.
	public int Encode(string valueStr)
	{
		if (string.IsNullOrEmpty(valueStr))
			return -1;
		LastEncoded = valueStr;
		Texture2D tex = new Texture2D(256, 256, TextureFormat.RGBA32, false);
		if (onQREncodeFinished != null)
			onQREncodeFinished(tex);
		return 0;
	}
}

public class QRCodeDecodeController : MonoBehaviour
{
	public delegate void QRScanFinished(string str);
	public event QRScanFinished onQRScanFinished;

	bool m_Working;
	bool m_Decoded;

	public bool IsWorking { get { return m_Working; } }
	public float ColorThreshold { get; private set; }

	public void StartWork() { m_Working = true; }
	public void StopWork() { m_Working = false; }
	public void Reset() { m_Decoded = false; }
	public void SetColorThreshold(float threshold) { ColorThreshold = threshold; }

	// Stands in for the camera seeing a code: reported once until Reset, and only while working.
	public bool SimulateScan(string text)
	{
		if (!m_Working || m_Decoded || !isActiveAndEnabledNow())
			return false;
		m_Decoded = true;
		if (onQRScanFinished != null)
			onQRScanFinished(text);
		return true;
	}

	bool isActiveAndEnabledNow() { return enabled && gameObject.activeInHierarchy; }
}
