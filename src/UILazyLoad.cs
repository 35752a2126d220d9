using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Creates items by index, one batch a frame from the next frame on.
/// </summary>
public class UILazyLoad : MonoBehaviour
{
    public void Setup(int total, int batchSize, Action<int> createAt)
    {
        StopAllCoroutines();
        StartCoroutine(Load(total, batchSize, createAt));
    }

    IEnumerator Load(int total, int batchSize, Action<int> createAt)
    {
        for (int i = 0; i < total; i++)
        {
            if (i % batchSize == 0)
            {
                yield return null;
            }
            createAt?.Invoke(i);
        }
    }
}
