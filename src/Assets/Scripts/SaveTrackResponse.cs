/*
 * A serializable response that carries only a status string.
 */
using System;

[Serializable]
    public class SaveTrackResponse
    {
        public string status;
    }
