/*
 * Holds one screen group's root, scene name, screen names, usage flags and the screens loaded for
 * it so far.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

class PTUIScreenGroupEntry {
    public PTUIScreenGroup groupRoot;
    public string strSceneName = string.Empty;
    public string[] astrScreens;
    public int iUsageFlags;
    public bool withinAnotherScene;
    public List<PTUIScreen> loadedScreens = new List<PTUIScreen>();
}
