/*
 * Animates the font size of a Text, or else a TMP_Text, on this object from its starting size to
 * targetSize. It can optionally animate back and optionally repeat. The start size is taken in
 * Awake, and each OnEnable starts a coroutine that steps once per fixed update.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ResizeTextAnimation : MonoBehaviour
{
	private Text text;
	private TMP_Text textTMP;
	
	[SerializeField] private float targetSize;
	[SerializeField] private float animationTime = 0.5f;
	[SerializeField] private bool playBackwardAfterReachTargetSize = true;
	[SerializeField] private bool loop;
	private float defaultSize;
	
	private void Awake()
	{
		// If both components exist, Text takes precedence.
		if (TryGetComponent(out text))
		{
			defaultSize = text.fontSize;
		}
		else if (TryGetComponent(out textTMP))
		{
			defaultSize = textTMP.fontSize;
		}
	}

	private void OnEnable()
	{
		StartResizeAnimation();
	}

	private void StartResizeAnimation()
	{
		StartCoroutine(DoAnimation());
	}

	private IEnumerator DoAnimation()
	{
		if (!text && !textTMP)
		{
			yield break;
		}
		
		float endTime = Time.time + animationTime;
		
		float diffTime = endTime - Time.time;
		float diffSize = targetSize - defaultSize;
		
		while (Time.time < endTime)
		{
			// Example: with animationTime 0.5 and sizes 20 to 30, at 0.25 s the ratio is 0.5 and
			// the size is 25.
			float animationRatio = 1 - (endTime - Time.time) / diffTime;
			float newSize = defaultSize + diffSize * animationRatio;
			
			SetTextSize(newSize);
			
			yield return new WaitForFixedUpdate();
		}

		// With animationTime 0, the loops never run and the size jumps straight to each end.
		SetTextSize(targetSize);
		yield return new WaitForFixedUpdate();
		if (playBackwardAfterReachTargetSize)
		{
			endTime = Time.time + animationTime; 
			
			while (Time.time < endTime)
			{
				float animationRatio = 1 - (endTime - Time.time) / diffTime;
				float newSize = defaultSize + (diffSize - diffSize * animationRatio);
				
				SetTextSize(newSize);
                
				yield return new WaitForFixedUpdate();
			}
			SetTextSize(defaultSize);
		}

		if (loop)
		{
			StartResizeAnimation();
		}
	}

	private void SetTextSize(float newSize)
	{
		if (text)
		{
			// Legacy Text sizes are whole numbers, so 24.6 becomes 25.
			text.fontSize = Mathf.RoundToInt(newSize);
			return;
		}

		if (textTMP)
		{
			textTMP.fontSize = newSize;
		}
	}
}
