/*
 * A generic menu contract whose Fading coroutine fades the menu according to a value of type T.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public interface IMenu<T>
{
	IEnumerator Fading(T on);
}
