using System;
using UnityEngine;

namespace LanroBex.EditorTools {
    // ------------------------------------------------------------------------
    // | Dropdown |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribute pour générer un menu déroulant à partir d'une méthode
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DropdownAttribute : PropertyAttribute {
        /// <summary>
        /// Name of the member that supplies the dropdown entries; it is stored as given and not
        /// checked here.
        /// </summary>
        public string MethodName;
        
        public DropdownAttribute(string methodName) {
            this.MethodName = methodName;
        }
    }

    // ------------------------------------------------------------------------
    // | Multi Selection Dropdown |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribute pour générer un menu déroulant à sélection multiple à partir d'une méthode
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class MultiSelectionDropdownAttribute : PropertyAttribute {
        /// <summary>
        /// Name of the member that supplies the entries; it is stored as given and not checked
        /// here.
        /// </summary>
        public string MethodName;
    
        public MultiSelectionDropdownAttribute(string methodName) {
            this.MethodName = methodName;
        }
    }

    // ------------------------------------------------------------------------
    // | Button |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour créer un bouton dans l'Inspector qui appelle une méthode
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class ButtonAttribute : PropertyAttribute {
        public string Label;
        public string MethodName;

        /// <summary>
        /// Crée un bouton avec un label personnalisé
        /// </summary>
        /// <param name="label">Le texte du bouton</param>
        /// <param name="methodName">Le nom de la méthode à appeler</param>
        public ButtonAttribute(string label, string methodName) {
            this.Label = label;
            this.MethodName = methodName;
        }

        /// <summary>
        /// Crée un bouton avec le nom de la méthode comme label
        /// </summary>
        /// <param name="methodName">Le nom de la méthode à appeler</param>
        public ButtonAttribute(string methodName) {
            // A null Label marks the single-argument form, in which the method name serves as the
            // button text.
            this.Label = null;
            this.MethodName = methodName;
        }
    }

    // ------------------------------------------------------------------------
    // | Color Preview |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour ajouter un aperçu de couleur dans l'Inspector
    /// </summary>
    public class ColorPreviewAttribute : PropertyAttribute {
        public float Size;

        /// <summary>
        /// Crée un aperçu de couleur
        /// </summary>
        /// <param name="size">La taille de l'aperçu (par défaut 20)</param>
        public ColorPreviewAttribute(float size = 20f) {
            // Stored as given, with no check for zero or negative sizes.
            this.Size = size;
        }
    }

    // ------------------------------------------------------------------------
    // | Foldout Group |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour regrouper des champs dans un foldout
    /// </summary>
    public class FoldoutGroupAttribute : PropertyAttribute {
        public string GroupName;

        /// <summary>
        /// Crée un groupe repliable
        /// </summary>
        /// <param name="groupName">Le nom du groupe</param>
        public FoldoutGroupAttribute(string groupName) {
            this.GroupName = groupName;
        }
    }

    // ------------------------------------------------------------------------
    // | Styled Box |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour afficher une boîte de message stylisée
    /// </summary>
    public class StyledBoxAttribute : PropertyAttribute {
        public string Text;
        public string IconName;
        /// <summary>
        /// Kept as text in the same hex form as the default "#444444"; it is not a Color value.
        /// </summary>
        public string BackgroundColor;
        public string TextColor;
        public TextAnchor Alignment;
        public bool IsFooter;
        public bool ShowProperty;
        /// <summary>
        /// Height, IconSize and FontSize have private setters, so they can only be set through the
        /// constructor arguments, unlike the public fields above.
        /// </summary>
        public float Height { get; private set; } = 20f;
        public float IconSize { get; private set; } = 20f;
        /// <summary>
        /// Zero is the default and differs from every explicit size a caller would pass, so it can
        /// serve as the "no size given" value.
        /// </summary>
        public int FontSize { get; private set; } = 0;

        /// <summary>
        /// Crée une boîte de message stylisée
        /// </summary>
        public StyledBoxAttribute(string text, string iconName = null, string backgroundColor = "#444444", bool isFooter = false, bool showProperty = true, 
                                  string textColor = "#FFFFFF", TextAnchor alignment = TextAnchor.MiddleLeft, float height = 20f, float iconSize = 20f, int fontSize = 0) {
            this.Text = text;
            this.IconName = iconName;
            this.BackgroundColor = backgroundColor;
            this.IsFooter = isFooter;
            this.ShowProperty = showProperty;
            this.TextColor = textColor;
            this.Alignment = alignment;
            this.Height = height;
            this.IconSize = iconSize;
            this.FontSize = fontSize;
        }
    }

    // ------------------------------------------------------------------------
    // | Info Box |
    // ------------------------------------------------------------------------
    
    /// <summary>
    /// Attribut pour afficher une boîte d'information
    /// </summary>
    public class InfoBoxAttribute : PropertyAttribute {
        public string Message;

        /// <summary>
        /// Crée une boîte d'information
        /// </summary>
        /// <param name="message">Le message à afficher</param>
        public InfoBoxAttribute(string message) {
            this.Message = message;
        }
    }

    // ------------------------------------------------------------------------
    // | Min Max Slider |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour créer un slider min-max
    /// </summary>
    public class MinMaxSliderAttribute : PropertyAttribute {
        public float Min;
        public float Max;

        /// <summary>
        /// Min and Max are stored as given; nothing here enforces Min &lt;= Max.
        /// </summary>
        public MinMaxSliderAttribute(float min, float max) {
            this.Min = min;
            this.Max = max;
        }
    }

    // ------------------------------------------------------------------------
    // | Progress Bar |
    // ------------------------------------------------------------------------
    
    /// <summary>
    /// Attribut pour afficher une barre de progression
    /// </summary>
    public class ProgressBarAttribute : PropertyAttribute {
        public string Label;
        public float Max;

        /// <summary>
        /// Crée une barre de progression
        /// </summary>
        /// <param name="label">Le label de la barre</param>
        /// <param name="max">La valeur maximale</param>
        public ProgressBarAttribute(string label, float max) {
            this.Label = label;
            // Stored as given; a zero or negative max is not rejected here.
            this.Max = max;
        }
    }

    // ------------------------------------------------------------------------
    // | Separator |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour créer un séparateur visuel dans l'Inspector
    /// </summary>
    public class SeparatorAttribute : PropertyAttribute {
        public string Title;
        public string TextColor;
        public TextAnchor Alignment;
        /// <summary>
        /// Zero is the default, matching StyledBoxAttribute.FontSize.
        /// </summary>
        public int FontSize;

        /// <summary>
        /// Title defaults to an empty string rather than null, so a separator with no arguments
        /// still has a non-null title.
        /// </summary>
        public SeparatorAttribute(string title = "", string textColor = "#FFFFFF", TextAnchor alignment = TextAnchor.MiddleLeft, int fontSize = 0) {
            this.Title = title;
            this.TextColor = textColor;
            this.Alignment = alignment;
            this.FontSize = fontSize;
        }
    }

    // ------------------------------------------------------------------------
    // | Show If |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour afficher un champ uniquement si une condition booléenne est remplie
    /// </summary>
    public class ShowIfAttribute : PropertyAttribute {
        public string BoolFieldName;
        /// <summary>
        /// The field is shown only when the named bool equals this value.
        /// </summary>
        public bool DesiredValue;

        /// <summary>
        /// DesiredValue defaults to true, so [ShowIf("x")] shows the field when x is true.
        /// </summary>
        public ShowIfAttribute(string boolFieldName, bool desiredValue = true) {
            this.BoolFieldName = boolFieldName;
            this.DesiredValue = desiredValue;
        }
    }

    // ------------------------------------------------------------------------
    // | Sprite Icon |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour afficher une icône dans l'Inspector
    /// </summary>
    public class SpriteIconAttribute : PropertyAttribute {
        public string IconName;
        public int Size;

        /// <summary>
        /// Crée un attribut pour afficher une icône
        /// </summary>
        /// <param name="iconName">Le nom de l'icône ou son chemin</param>
        /// <param name="size">La taille de l'icône (par défaut 16px)</param>
        public SpriteIconAttribute(string iconName, int size = 16) {
            this.IconName = iconName;
            // Defaults to 16 here, while ColorPreviewAttribute and StyledBoxAttribute default
            // their sizes to 20.
            this.Size = size;
        }
    }

    // ------------------------------------------------------------------------
    // | Tab Group |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour afficher les champs organisés par tablettes
    /// </summary>
    public class TabGroupAttribute : PropertyAttribute {
        public string Group;
        public string Tab;

        /// <summary>
        /// Crée une tablette
        /// </summary>
        /// <param name="group">Le groupe de la tablette</param>
        /// <param name="tab">Le nom de la tablette</param>
        public TabGroupAttribute(string group, string tab) {
            this.Group = group;
            this.Tab = tab;
        }
    }

    // ------------------------------------------------------------------------
    // | Tag Selector |
    // ------------------------------------------------------------------------
    
    /// <summary>
    /// Attribut pour afficher le sélecteur de tag pour un champ de chaîne de caractères
    /// </summary>
    public class TagSelectorAttribute : PropertyAttribute {
        /// <summary>
        /// False by default, so the custom drawer is used unless the caller passes true.
        /// </summary>
        public bool useDefaultTagFieldDrawer = false;

        /// <summary>
        /// Crée un sélecteur de tag
        /// </summary>
        /// <param name="useDefault"> True pour utiliser le drawer par défaut, False pur peindre le drawer personnalisé (default false)</param>
        public TagSelectorAttribute(bool useDefault = false) {
            this.useDefaultTagFieldDrawer = useDefault;
        }
    }

    // ------------------------------------------------------------------------
    // | Toggle |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour afficher un toggle dans l'Inspector
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ToggleAttribute : Attribute {
        public string Label;

        /// <summary>
        /// Crée un toggle avec un label optionnel
        /// </summary>
        /// <param name="label">Le label du toggle</param>
        public ToggleAttribute(string label = null) {
            this.Label = label;
        }
    }

    // ------------------------------------------------------------------------
    // | Show If Enum |
    // ------------------------------------------------------------------------

    /// <summary>
    /// Attribut pour afficher un champ en fonction de la valeur d'un champ de type ENUM
    /// </summary>
    public class ShowIfEnumAttribute : PropertyAttribute {
        public string EnumFieldName;
        /// <summary>
        /// Declared object but always assigned a string by the constructor, so comparisons against
        /// it should be made by name text.
        /// </summary>
        public object EnumValue;

        public ShowIfEnumAttribute(string enumFieldName, object enumValue) {
            this.EnumFieldName = enumFieldName;
            // The value is stored as its ToString() text, not as the enum itself, so EnumValue
            // always holds a string; a null enumValue throws NullReferenceException here.
            this.EnumValue = enumValue.ToString();
        }
    }

}
