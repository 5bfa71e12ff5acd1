/*
 * Sets the background image's size to the parent's sizeDelta when the dialog starts.
 */
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using LitJson;

namespace GameUI
{
	public class UIStartBg : DlgBase
	{
		public Image imgBg;

		protected override void Start ()
		{
			RectTransform parentRect = transform.parent as RectTransform;
			RectTransform parentImg = imgBg.GetComponent<RectTransform> ();
			parentImg.sizeDelta = parentRect.sizeDelta;
		}
	}
}
