// The start: does the loader's part and the game's, then prints what the plugin made of them.
using System;
using DrPepperReskin;
using UnityEngine;
using UnityEngine.SceneManagement;

// Added first, as the loader would, so whatever the plugin sets up in its Awake is in place before
// the scene load, spawn and label changes below.
new GameObject("BepInEx_Manager").AddComponent<Plugin>();

var drink = new Material("M_SportsDrink", "_BaseTexture");
var shelf = new Material("M_Shelf", "_BaseTexture");
new GameObject("Cooler").AddComponent<Renderer>().sharedMaterials = new[] { drink, shelf };
SceneManager.LoadScene("Store");
// Thirty 1/60 s frames make half a second, past the post-load wait the tests place between 0.2 and
// 0.3 seconds.
for (int frame = 0; frame < 30; frame++)
    MonoBehaviour.StepFrame(1f / 60);

var spawned = new Material("M_SportsDrink_Cherry", "_BaseTexture");
var prefab = new GameObject("DrinkPrefab");
prefab.AddComponent<Renderer>().sharedMaterials = new[] { spawned };
UnityEngine.Object.Instantiate(prefab, new Vector3(), new Quaternion());

var priceTag = new GameObject("PriceTag").AddComponent<TMPro.TMP_Text>();
priceTag.SetText("Sports Drink");
var sign = new GameObject("Sign").AddComponent<UnityEngine.UI.Text>();
sign.text = "Snacks";

// The shelf material should print no texture, as its name lacks M_SportsDrink.
foreach (var material in new[] { drink, shelf, spawned })
    Console.WriteLine($"{material.name}: {(material.GetTexture("_BaseTexture") is Texture t ? $"{t.width}x{t.height}" : "no texture")}");
Console.WriteLine($"TextMeshPro label: {priceTag.text}\nUI label: {sign.text}");
