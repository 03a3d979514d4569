using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace DrPepperReskin.Tests
{
    // One class, so the tests share the engine stand-in's static world one at a time.
    public class PluginTests
    {
        // The loader's part: the plugin is added to a manager GameObject, which runs its Awake.
        public PluginTests() => new GameObject("BepInEx_Manager").AddComponent<Plugin>();

        private static Material SportsDrinkOn(GameObject owner)
        {
            var material = new Material("M_SportsDrink", "_BaseTexture");
            owner.AddComponent<Renderer>().sharedMaterials = new[] { material };
            return material;
        }

        /// <summary>
        /// The ?. turns a missing texture into null, so Assert.Equal reports a mismatch instead of
        /// throwing.
        /// </summary>
        private static void AssertReskinned(Material material) =>
            Assert.Equal(128, material.GetTexture("_BaseTexture")?.height);

        [Fact]
        public void StartLoadsBothTexturesBesideTheDll()
        {
            // Only output from the second plugin, added below, is captured; anything from the
            // constructor's plugin went to the real console.
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
            Console.SetOut(previous);
            Assert.Contains("Loaded Dr Pepper bottle texture (64x128)", console.ToString());
            Assert.Contains("Loaded Dr Pepper icon texture (32x32)", console.ToString());
        }

        [Fact]
        public void SceneLoadReskinsOnlyAfterTheWait()
        {
            var material = SportsDrinkOn(new GameObject("Cooler"));
            SceneManager.LoadScene("Store");
            // With 0.1 s frames the material must stay bare after 0.2 s and be reskinned by 0.3 s,
            // so the wait lies in between.
            MonoBehaviour.StepFrame(0.1f);
            MonoBehaviour.StepFrame(0.1f);
            Assert.Null(material.GetTexture("_BaseTexture"));
            MonoBehaviour.StepFrame(0.1f);
            AssertReskinned(material);
        }

        // The first overload spawns a lone renderer, the others a GameObject with an inactive child.
        [Theory, InlineData(1), InlineData(2), InlineData(3), InlineData(4)]
        public void InstantiateReskinsSpawnedRenderersAtOnce(int overload)
        {
            var prefab = new GameObject("Drink");
            var bottle = new GameObject("Bottle");
            bottle.transform.SetParent(prefab.transform);
            // Inactive, so only a search with includeInactive true finds its renderer; the reskin
            // must still reach it.
            bottle.SetActive(false);
            var material = SportsDrinkOn(bottle);
            _ = overload switch
            {
                1 => Object.Instantiate(bottle.GetComponentsInChildren<Renderer>(true)[0]),
                2 => Object.Instantiate(prefab, prefab.transform, false),
                3 => Object.Instantiate(prefab, new Vector3(), new Quaternion()),
                _ => Object.Instantiate(prefab, new Vector3(), new Quaternion(), prefab.transform),
            };
            AssertReskinned(material);
        }

        [Fact]
        public void LabelsReadingSportsDrinkBecomeDrPepper()
        {
            var tmp = new GameObject("Label").AddComponent<TMP_Text>();
            var ui = new GameObject("Sign").AddComponent<UnityEngine.UI.Text>();
            tmp.SetText(" sports drink ");
            Assert.Equal("Dr Pepper", tmp.text);
            tmp.SetText("Sports Drink", true);
            Assert.Equal("Dr Pepper", tmp.text);
            // The assignment's value is the string itself, not ui.text read back, so each setter
            // must rewrite on its own.
            tmp.text = ui.text = "SPORTS DRINK";
            Assert.Equal(("Dr Pepper", "Dr Pepper"), (tmp.text, ui.text));
        }

        [Fact]
        public void OtherAndBlankLabelsStay()
        {
            var tmp = new GameObject("Label").AddComponent<TMP_Text>();
            // The phrase inside longer text stays, so only whole labels, trimmed and in any case,
            // match.
            tmp.text = "Ice-cold SPORTS DRINK";
            Assert.Equal("Ice-cold SPORTS DRINK", tmp.text);
            // A null label must pass through unchanged without throwing.
            tmp.text = null;
            Assert.Null(tmp.text);
        }

        [Fact]
        public void OnlyMaterialsNamedSportsDrinkWithABaseTextureAreReskinned()
        {
            // A name merely starting with M_SportsDrink still counts; the lower-case name and the
            // material lacking _BaseTexture must not.
            var instance = new Material("M_SportsDrink (Instance)", "_BaseTexture");
            var shelf = new Material("M_Shelf", "_BaseTexture");
            var lowerCase = new Material("m_sportsdrink", "_BaseTexture");
            var otherShader = new Material("M_SportsDrink", "_MainTex");
            var renderer = new GameObject("Cooler").AddComponent<Renderer>();
            renderer.sharedMaterials = new[] { instance, shelf, lowerCase, otherShader };
            Object.Instantiate(renderer);
            AssertReskinned(instance);
            foreach (var skipped in new[] { shelf, lowerCase, otherShader })
                Assert.Null(skipped.GetTexture("_BaseTexture"));
        }
    }
}
