/*
 * These tests build components, wrap each in an Inspector and compare the text lines it draws, one
 * line per widget, with the widget kind, label, value and style in each. Draw renders the current
 * state, while Click and Set change the component's fields and return the lines drawn again, so a
 * test can check both the redrawn lines and the component's fields. Assertions anchor on a known
 * line through After, so they fix the order of widgets around that line and not their absolute
 * position in the list. Each test makes fresh components, so no field values carry over between
 * tests.
 */
using System.Linq;
using LanroBex.GameTools;
using LanroBex.LightBeamSystem;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>The inspector of the EditorTools attributes (LanroBex/EditorTools/Editor) drawn by the editor's
    /// inspector window for the sample components, SphereLightSystem and VehicleChaseCamera.</summary>
    public class InspectorTests : SceneTest
    {

        /// <summary>
        /// Skips to the first line equal to line, drops that line and takes up to count lines after
        /// it; for example, After(["a","b","c"], "a", 1) gives ["b"]. A missing anchor gives an
        /// empty array, so the Assert.Equal calls then fail and the [0] lookups throw.
        /// </summary>
        static string[] After(string[] lines, string line, int count) => lines.SkipWhile(l => l != line).Skip(1).Take(count).ToArray();

        [Fact]
        public void DecorationsDrawnWithTextsAndColoursFootersIncluded()
        {
            // lines[0] must be the header box, so the header is drawn before any field.
            var lines = new Inspector(Make<ExampleEditorAttributes>()).Draw();
            Assert.Equal("Box 🔊 Audio Settings [icon logo 20px, text #FFFFFF, bg #1E90FF, MiddleCenter, 20px]", lines[0]);
            // Under the rain label, the 1px black separator comes first and the field right after
            // it.
            Assert.Equal(new[] { "Rect #000000 [1px]", "FloatField Rain Amount: 0" }, After(lines, "Label 🌧️ Réglages Pluie [text #000000, MiddleCenter]", 2));
            Assert.Equal("ColorField Preview Color: #00FFFF", After(lines, "HelpBox Ce champ est une couleur avec aperçu. [Info]", 1)[0]);
            // The footer box closes the inspector; its field (ShowProperty false) and the header's are not drawn.
            Assert.Equal("Box ⚓ Merci pour le test ! [text #FFFFFF, bg #CCCCCC, MiddleLeft, 20px]", lines[^1]);
            // The names of the footer's and header's own fields must not show up anywhere in the
            // drawn lines.
            Assert.DoesNotContain(lines, l => l.Contains("Footer Dummy") || l.Contains("Audio Header"));

            // The "(c)" box shows under its separator though its field is HideInInspector.
            var sphere = new Inspector(Make<SphereLightSystem>()).Draw();
            // The header's style list here adds a font size in points (16pt) before the height,
            // which the audio header does not have.
            Assert.Equal("Box ⭐ Sphere Light System [icon logo 32px, text #FFFFFF, bg #008B8B, MiddleCenter, 16pt, 36px]", sphere[0]);
            Assert.Equal(new[] { "Rect #000000 [1px]", "Box (c) LanroBex [text #000000, bg #CCCCCC, MiddleLeft, 10pt, 36px]" },
                After(sphere, "Label ⚓💪TEAM SAMPLE & DEMO [text #000000, MiddleLeft, 12pt]", 2));
        }

        [Fact]
        public void ConditionsShowFieldsOnlyWhileTheNamedFieldHasTheWantedValue()
        {
            var full = Make<EditorExampleFull>();
            var inspector = new Inspector(full);
            // Niveau Detail is drawn at first and is gone once the toggle is clicked, which leaves
            // afficherOptionsAvancees false, so the field is shown only while that flag is true.
            Assert.Contains("IntField Niveau Detail: 0", inspector.Draw());
            Assert.DoesNotContain(inspector.Click("Afficher Options Avancees"), l => l.Contains("Niveau Detail"));
            Assert.False(full.afficherOptionsAvancees);

            // ShowIf with false, and the HideInInspector field left out (its box alone is drawn).
            var camera = new Inspector(Make<VehicleChaseCamera>());
            var lines = camera.Draw();
            Assert.Contains("EnumPopup Key Next View: V", lines);
            Assert.DoesNotContain(lines, l => l.Contains("Next View Action") || l.Contains("Team Dummy"));
            // Clicking the Use New Input System toggle swaps the fields: the action field appears
            // and the key field goes away.
            lines = camera.Click("Use New Input System");
            Assert.Contains(lines, l => l.StartsWith("PropertyField Next View Action"));
            Assert.DoesNotContain(lines, l => l.Contains("Key Next View"));

            // ShowIfEnum compares the enum's name.
            var sample = new Inspector(Make<InspectorSample>());
            Assert.DoesNotContain(sample.Draw(), l => l.Contains("Expert Value"));
            // Set takes the enum value by its name, "Expert", and the redrawn lines then include
            // the expert field with its default 1.
            Assert.Contains("FloatField Expert Value: 1", sample.Set("Mode", "Expert"));
        }

        [Fact]
        public void FoldoutGathersItsFieldsAndTabsShowTheSelectedTab()
        {
            var full = Make<EditorExampleFull>();
            full.activerFX = true;
            var inspector = new Inspector(full);
            var lines = inspector.Draw();
            // Closed by default, the foldout draws only its header line, and the next section's
            // label follows straight after it.
            Assert.Equal(new[] { "Foldout Effets Visuels: closed", "Label Réglages" }, After(lines, "IntField Niveau Detail: 0", 2));
            // Once opened, its four entries are drawn indented by two spaces, including an icon
            // label, and the next section's label comes after them without indentation.
            Assert.Equal(new[] { "  Toggle Activer FX: True", "  FloatField Intensite FX: 0", "  Label [icon logo, 16px]", "  ColorField Couleur FX: #00000000", "Label Réglages" },
                After(inspector.Click("Effets Visuels"), "Foldout Effets Visuels: open", 5));

            // The toolbar starts on its first tab, Audio, so only the Audio fields come before the
            // Actions label.
            Assert.Equal(new[] { "FloatField Volume Musique: 0", "FloatField Volume Effets: 0", "Label Actions [text #FFFFFF, MiddleLeft]" },
                After(lines, "Toolbar Audio | Gameplay: Audio", 3));
            Assert.Equal(new[] { "FloatField Vitesse Jeu: 0", "Toggle Mode Hardcore: False", "Label Actions [text #FFFFFF, MiddleLeft]" },
                After(inspector.Click("Gameplay"), "Toolbar Audio | Gameplay: Gameplay", 3));

            // mute, declared apart, joins the Audio tab of the same group, drawn once where mute stands.
            lines = new Inspector(Make<ExampleEditorAttributes>()).Draw();
            // The fields of a tab group declared in separate places still produce only one
            // toolbar.
            Assert.Single(lines, l => l.StartsWith("Toolbar"));
            // The toolbar's first line is mute, and the rest of the Audio tab's content follows it
            // in declaration order.
            Assert.Equal(new[] { "Toggle Mute: False", "Label Groupes par onglets [text #FFFFFF, MiddleLeft]", "Rect #FFFFFF [1px]", "FloatField Volume: 0.8", "HelpBox Ce champ est une couleur avec aperçu. [Info]" },
                After(lines, "Toolbar Audio | Graphisme: Audio", 5));
        }

        [Fact]
        public void FieldWidgets()
        {
            var extended = Make<EditorExampleExtended>();
            // Both ends of this range lie outside 0 to 100.
            extended.plageValeurs = new Vector2(-20f, 150f);
            var inspector = new Inspector(extended);
            var lines = inspector.Draw();
            // Draw alone clamps the range into 0 to 100, so (-20, 150) becomes (0, 100).
            Assert.Equal(new Vector2(0f, 100f), extended.plageValeurs);
            inspector.Set("Plage Valeurs", new Vector2(70f, 30f));
            // When the minimum set is above the maximum, the maximum is raised to match: (70, 30)
            // becomes (70, 70).
            Assert.Equal(new Vector2(70f, 70f), extended.plageValeurs);
            // The progress bar's label shows 50/100, and the value it draws is that ratio, 0.5.
            Assert.Contains("ProgressBar Énergie 50/100: 0.5", lines);
            Assert.Equal("Rect #00FFFF [30px]", After(lines, "ColorField Couleur Objet: #00FFFF", 1)[0]);

            // The added tag is listed after the seven built-in tags, as the expected string below
            // shows.
            Host.AddTag("Enemy");
            var attributes = Make<ExampleEditorAttributes>();
            var tags = "Untagged | Respawn | Finish | EditorOnly | MainCamera | Player | GameController | Enemy";
            lines = new Inspector(attributes).Draw();
            Assert.Equal("IntField Valeur Avec Icone: 0", After(lines, "Label [icon logo, 24px]", 1)[0]);
            // The custom tag popup starts with an empty value, which leaves two spaces after the
            // colon.
            Assert.Contains($"Popup Tag Perso:  [{tags}]", lines);
            Assert.Contains($"TagField Tag Default: Untagged [{tags}]", lines);
            // Separate Inspector instances write to the same component, so both values land on
            // attributes.
            new Inspector(attributes).Set("Tag Perso", "Enemy");
            new Inspector(attributes).Set("Tag Default", "Player");
            Assert.Equal(("Enemy", "Player"), (attributes.tagPerso, attributes.tagDefault));

            var sample = Make<InspectorSample>();
            var dropdowns = new Inspector(sample);
            lines = dropdowns.Draw();
            Assert.Contains("Popup Level: Medium [Easy | Medium | Hard]", lines);
            // A Dropdown whose named method does not exist draws an error HelpBox and falls back
            // to a plain text field.
            Assert.Equal("TextField Broken: ", After(lines, "HelpBox No method 'NoSuchMethod' returning the entries [Error]", 1)[0]);
            dropdowns.Set("Level", "Hard");
            Assert.Contains("MaskField Levels Mask: Easy, Hard [Easy | Medium | Hard]", dropdowns.Set("Levels Mask", new[] { "Easy", "Hard" }));
            // The mask holds one bit per entry index: Easy is bit 0 (1) and Hard is bit 2 (4), so
            // 1 + 4 = 5.
            Assert.Equal(("Hard", 5), (sample.level, sample.levelsMask));
        }

        [Fact]
        public void ButtonsAndTogglesCallTheirMethods()
        {
            new Inspector(Make<EditorExampleFull>()).Click("Afficher un message");
            Assert.True(Logged(LogType.Log, "Salut Marcel !"));

            var extended = new Inspector(Make<EditorExampleExtended>());
            // Clicking the toggle returns lines showing it on, and its callback logs the new
            // value.
            Assert.Contains("Toggle Activer FX: True", extended.Click("Activer FX"));
            Assert.True(Logged(LogType.Log, "Effets FX actifs : True"));

            var sample = Make<InspectorSample>();
            sample.level = "Hard";
            // The two-argument Button calls ResetLevel; if it called the decorated NotCalled
            // instead, level would be "Wrong".
            new Inspector(sample).Click("Reset the level");                 // calls the method it names
            Assert.Equal("Medium", sample.level);

            var sphere = Make<SphereLightSystem>();
            var inspector = new Inspector(sphere);
            Assert.Equal(new[] { "Button 🔄 Apply From Preset", "Button 💾 Save Current To Preset", "Button ➡️ Generate Sphere Mesh" },
                inspector.Draw().Where(l => l.StartsWith("Button")));
            inspector.Click("➡️ Generate Sphere Mesh");
            // The generated mesh is assigned to the MeshFilter's sharedMesh on the same object.
            Assert.Equal(561, sphere.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        }
    }
}
