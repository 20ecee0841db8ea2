/*
 * Serializable four-color palette for one section; CameraScript blends its current colors toward
 * these.
 */
using System;
using UnityEngine;

[Serializable]
public class SectionColors
{
	public Color air;

	public Color far;

	public Color near;

	public Color light;
}
