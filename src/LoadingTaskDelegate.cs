/*
 * Gives a loading step as a method with ExecuteTask's parameters.
 */
using UnityEngine;

public delegate void LoadingTaskDelegate(MonoBehaviour mono, System.Action completeCallback);
