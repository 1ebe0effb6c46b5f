/*
 * Slides a notification banner in from past the right edge of the screen to the centre, holds it
 * there, then slides it out past the left edge. ShowNotification sets the label's text and size
 * and restarts the StartMoving coroutine, so a new message cancels any slide in progress. Awake
 * must run before ShowNotification: it sets the static instance and records the banner's height,
 * and every slide reuses that height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions.Must;

namespace DalsaVan
{
    public class GlobalNotification : MonoBehaviour
    {
        public static GlobalNotification instance = null;

        public UILabel InfoText;
        public UIWidget Background;
        public Transform Root;
        public float Speed;
        private float pos_y;
        private float pauseTime;

        public void Awake()
        {
            instance = this;
            pos_y = Root.localPosition.y;
        }

        private Vector2 ScreenSize
        {
            get
            {
                return SVUIManager.Instance.FullScreenDimensions;
            }
        }

        private Vector2 ContentSize
        {
            get
            {
                return Background.transform.localScale;
            }
        }

        public void ShowNotification(string message, int fontSize, float pauseTime) {
            this.pauseTime = pauseTime;
            InfoText.GetComponent<SVLabelFit> ().DesiredFontSize = fontSize;
            InfoText.transform.localScale = Vector3.one * fontSize;
            InfoText.text = message;
            // Stopping first keeps a single slide running; a second message restarts from the
            // right edge instead of two coroutines moving Root at once.
            StopAllCoroutines ();
            StartCoroutine (StartMoving ());
        }

        IEnumerator StartMoving()
        {
            yield return null;
            //从屏幕右侧往左移动
            Root.localPosition = new Vector3 (((ScreenSize.x * 0.5f) + ContentSize.x), pos_y, 0);
            // The start and end points lie one banner width beyond each screen half. For example,
            // a 1080-wide screen and a 200-wide background give a start at x = 740 and a finish
            // once x drops to -740.
            var targetPosX = -(ScreenSize.x * 0.5f) - ContentSize.x;
            while (Root.localPosition.x > 0) {
                yield return null;
                Root.Translate (Vector3.left * Speed * Time.deltaTime);
            }
            //移动到中间
            Root.localPosition = new Vector3 (0, pos_y, 0);
            yield return new WaitForSeconds(pauseTime);
            //移动到左侧
            while (Root.localPosition.x > targetPosX) {
                yield return null;
                Root.Translate (Vector3.left * Speed * Time.deltaTime);
            }
        }
    }
}
