// Stands in for the Android host app: android.content.res.Resources. Every raw resource is a blank
// 1x1 PNG (the art is not part of the project).
using System;
using UnityEngine;

namespace AndroidHost {
    [JavaClass("android.content.res.Resources")]
    internal class HostResources {
        private static readonly byte[] sBlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        public InputStream openRawResource(int id) {
            return new InputStream(sBlankPng);
        }
    }
}
