/*
 * Shows how far the dog is below ground by sliding a scale and counter panel and a circle marker.
 * Each frame, depth is the dog's y minus 0.8. Above ground or while sleeping, the meter fades out
 * and reads zero; otherwise it fades in. Start caches panel heights and starting positions, whose
 * x values are kept while only y changes.
 */
using UnityEngine;


public class DepthMeter : MonoBehaviour
{
		public Transform dogTransform;
		public float offsetToGround;
		public RectTransform scalesTransform;
		public RectTransform countersTransform;
		float scalesTransformH;
		float countersTransformH;
		Vector2 scalesPos;
		Vector2 countersPos;
		Vector2 circlePos;
		public RectTransform circle;
		public float PanelHeight;
		public float PanelHeightWithCircleOffset;
		public CanvasGroup canvas;
        private bool visible = true;
		void Start ()
		{
				// Forces layout so the cached rect heights are final.
				Canvas.ForceUpdateCanvases ();
				countersTransformH = countersTransform.rect.height;
				scalesTransformH = scalesTransform.rect.height;
				scalesPos = scalesTransform.anchoredPosition;
				countersPos = countersTransform.anchoredPosition;
				circlePos = circle.anchoredPosition;
		}
    
		void Update ()
		{
				float height = dogTransform.position.y;
				height -= 0.8f;
            
                // While the inventory is open on the right side, alpha is reset to zero every
                // frame, so the fade-in below adds only one frame's step before the next reset.
                if (InventoryItemsController.IsOpenedOnRightSideNow())
                    {
                        canvas.alpha = 0;
                    }
				if (height > 0 || (SleepController.Instance != null && SleepController.Instance.IsSleeping)) {
						height = 0;
						// Alpha changes by 2 per second, so a full fade takes half a second; at
						// the end it is clamped and visible is updated.
						if (visible || canvas.alpha != 0) {
                            canvas.alpha -= Time.deltaTime * 2;

                            if (canvas.alpha <= 0)
                            {
                                canvas.alpha = 0;
                                visible = false;
                            }
						}
				} else {
                    if (!visible || canvas.alpha != 1)
                    {
                        canvas.alpha += Time.deltaTime * 2;

                        if (canvas.alpha >= 1)
                        {
                            visible = true;
                            canvas.alpha = 1;
                        }
                    }
				}
				SetDepth (Mathf.Abs (height));
		}

    private void OnApplicationPause(bool pause)
    {
        // Hidden at once on pause, so the meter fades back in after resume.
        if (pause)
        {
            canvas.alpha = 0;
            visible = false;
        }
    }

		private void SetDepth (float depth)
		{
				// Three bands. Up to 10, the scales stay at zero and only the circle moves. From
				// 80, the scales are pinned low and the circle moves down. In between, the scales
				// slide and the circle sits at zero.
				if (depth <= 10) {
						SetUpDepth (depth);
				} else if (depth >= 80) {
						SetDownDepth (depth);
				} else {
						// The factor is depth/90 - 1/9: zero at depth 10, about 0.39 at 45 and
						// about 0.78 at 80.
						scalesPos.y = Mathf.Lerp (0, scalesTransformH, depth / 90 - 9f / 81f);
						countersPos.y = scalesPos.y;
						circlePos.y = 0;
				}
				
				scalesTransform.anchoredPosition = scalesPos;
				countersTransform.anchoredPosition = countersPos;
				circle.anchoredPosition = circlePos;
		}
    
		private void SetUpDepth (float depth)
		{
				scalesPos.y = 0;
				countersPos.y = 0;
        
				scalesTransform.anchoredPosition = scalesPos;
				countersTransform.anchoredPosition = countersPos;
        
				// The circle moves from half of PanelHeightWithCircleOffset at depth 0 down to 0
				// at depth 10.
				circlePos.y = Mathf.Lerp (0, PanelHeightWithCircleOffset / 2, 1 - depth / 10);
				circle.anchoredPosition = circlePos;
		}
    
		private void SetDownDepth (float depth)
		{
				scalesPos.y = scalesTransformH + (PanelHeight - PanelHeightWithCircleOffset) / 2 - PanelHeight;
				countersPos.y = scalesPos.y;
        
				scalesTransform.anchoredPosition = scalesPos;
				countersTransform.anchoredPosition = countersPos;
        
				// The circle moves from 0 at depth 80 to minus half of PanelHeightWithCircleOffset
				// at 90; Lerp clamps anything deeper.
				circlePos.y = Mathf.Lerp (0, -PanelHeightWithCircleOffset / 2, (depth - 80) / 10);
				circle.anchoredPosition = circlePos;
		}
}
