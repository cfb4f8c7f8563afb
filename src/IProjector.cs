/*
 * Contract for camera-like projection settings: clip planes, field of view, aspect ratio,
 * orthographic mode, an enabled flag and a Material.
 */
using UnityEngine;

public interface IProjector
{
    float NearClipPlane { get; set; }
    float FarClipPlane { get; set; }
    float FieldOfView { get; set; }
    float AspectRatio { get; set; }
    bool Orthographic { get; set; }
    float OrthographicSize { get; set; }
    bool enabled { get; set; }
    Material Material { get; set; }
}
