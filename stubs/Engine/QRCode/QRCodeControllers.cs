// Stand-in for the QR code asset's controllers (global namespace). Encoding answers with a blank texture and shows
// the encoded text under the encoder. The camera is a device: what it sees is the text typed into the input field
// "camera" under the decoder, which the decoder hands on as the decoded result while it is working.
using UnityEngine;
using UnityEngine.UI;

public class QRCodeEncodeController : MonoBehaviour
{
	public delegate void QREncodeFinished(Texture2D tex);
	public event QREncodeFinished onQREncodeFinished;

	public string LastEncoded { get; private set; }

	// Returns 0 when encoded (the texture is a blank placeholder, the text is shown under the encoder), -1 for
	// empty content.
	public int Encode(string valueStr)
	{
		if (string.IsNullOrEmpty(valueStr))
			return -1;
		LastEncoded = valueStr;
		Transform shown = transform.Find("encoded");
		if (shown == null)
		{
			shown = new GameObject("encoded", typeof(RectTransform), typeof(Text)).transform;
			shown.SetParent(transform, false);
		}
		shown.GetComponent<Text>().text = valueStr;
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

	void Awake()
	{
		var camera = new GameObject("camera", typeof(RectTransform), typeof(InputField));
		camera.transform.SetParent(transform, false);
		camera.GetComponent<InputField>().onEndEdit.AddListener(See);
	}

	// The camera sees a code: reported once until Reset, and only while working.
	void See(string text)
	{
		if (!m_Working || m_Decoded || string.IsNullOrEmpty(text))
			return;
		m_Decoded = true;
		if (onQRScanFinished != null)
			onQRScanFinished(text);
	}
}
