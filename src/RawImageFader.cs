/*
 * Fades a RawImage's alpha toward 0 or 1 each frame depending on doFadeOut, and deactivates the
 * object once faded out.
 */
using UnityEngine;
using UnityEngine.UI;

public class RawImageFader : MonoBehaviour {
  public bool doFadeOut;
  public float FadeSpeed = 8.0f;

  RawImage MyImage;

  void Awake() {
    MyImage = GetComponent<RawImage>();
  }
	
	// Update is called once per frame
	void Update () {
    if (MyImage) {

      if (doFadeOut) {
        // Unscaled time keeps fading while timeScale is 0; the step is capped at 1/60, e.g. at 60
        // fps 0.0167*8=0.133 clamps to 0.0167.
        MyImage.color = Color.Lerp(MyImage.color, new Color(MyImage.color.r, MyImage.color.g,
      MyImage.color.b, 0.0f), Mathf.Clamp(Time.unscaledDeltaTime * FadeSpeed, 0.0f, 1.0f / 60.0f));

        // Lerp only approaches zero, so a small threshold ends the fade.
        if (MyImage.color.a <= 0.01f) {
          gameObject.SetActive(false);
        }
      } else {


        MyImage.color = Color.Lerp(MyImage.color, new Color(MyImage.color.r, MyImage.color.g,
        MyImage.color.b, 1.0f), Mathf.Clamp(Time.unscaledDeltaTime * FadeSpeed, 0.0f, 1.0f / 60.0f));
      }

    }
	}
}
