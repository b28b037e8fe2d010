/*
 * Registers the scenes, logs each scene load, loads scene 0, then runs each standard-input line as
 * a command until input ends.
 */
using System;
using System.Globalization;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Register();
SceneManager.sceneLoaded += scene => Console.WriteLine($"Loaded scene {scene.buildIndex}");
Engine.LoadScene(0);
for (string line; (line = Console.ReadLine()) != null;)
{
    Commands.Run(line);
}
