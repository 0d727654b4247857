/*
 * Holds static LanguageContainerModel instances that give UI text per language code for the
 * product title and for the titles and tooltips of the Cameras, Settings and APIs pages. Only Sv
 * has its own wording in some page entries; the other codes repeat the English text. The product
 * title and the APIs title are identical in every language. The fields are public static and
 * assignable, so replacing one changes the text for every reader.
 */
using BWC.In.Car.WebPage.Model;

namespace BWC.In.Car.Common;

public class LanguageConstants
{

    /// <summary>
    /// Product title, the same string for all 22 language codes.
    /// </summary>
    public static LanguageContainerModel EventBridgeForOnLogicTranslation = new LanguageContainerModel()
    {
        Ar = "Event Bridge for OnLogic",
        En = "Event Bridge for OnLogic",
        Sv = "Event Bridge for OnLogic",
        Th = "Event Bridge for OnLogic",
        Es = "Event Bridge for OnLogic",
        Fa = "Event Bridge for OnLogic",
        Fr = "Event Bridge for OnLogic",
        Tr = "Event Bridge for OnLogic",
        De = "Event Bridge for OnLogic",
        Fi = "Event Bridge for OnLogic",
        He = "Event Bridge for OnLogic",
        Vi = "Event Bridge for OnLogic",
        Pt = "Event Bridge for OnLogic",
        Ko = "Event Bridge for OnLogic",
        Nl = "Event Bridge for OnLogic",
        It = "Event Bridge for OnLogic",
        Ja = "Event Bridge for OnLogic",
        Cs = "Event Bridge for OnLogic",
        Pl = "Event Bridge for OnLogic",
        ZhHant = "Event Bridge for OnLogic",
        ZhHans = "Event Bridge for OnLogic",
        Ru = "Event Bridge for OnLogic"
    };

    /// <summary>
    /// Instances carry no state; every text lives in the static fields.
    /// </summary>
    public LanguageConstants() { }

    /// <summary>
    /// Cameras page title; Sv reads "Kameror" and every other code uses the English word.
    /// </summary>
    public static LanguageContainerModel GetTranslationCamerasPage = new LanguageContainerModel()
    {
        En = "Cameras",
        Sv = "Kameror",
        Ar = "Cameras",
        Th = "Cameras",
        Es = "Cameras",
        Fa = "Cameras",
        Fr = "Cameras",
        Tr = "Cameras",
        De = "Cameras",
        Fi = "Cameras",
        He = "Cameras",
        Vi = "Cameras",
        Pt = "Cameras",
        Ko = "Cameras",
        Nl = "Cameras",
        It = "Cameras",
        Ja = "Cameras",
        Cs = "Cameras",
        Pl = "Cameras",
        ZhHant = "Cameras",
        ZhHans = "Cameras",
        Ru = "Cameras"
    };

    /// <summary>
    /// Cameras page tooltip; the Sv text is a full sentence naming the component, while the others
    /// repeat the English phrase.
    /// </summary>
    public static LanguageContainerModel GetTranslationCamerasPageToolTips = new LanguageContainerModel()
    {
        En = "Event Bridge for OnLogic cameras",
        Sv = "Kameror för Event Bridge for OnLogic komponenten.",
        Ar = "Event Bridge for OnLogic cameras",
        Th = "Event Bridge for OnLogic cameras",
        Es = "Event Bridge for OnLogic cameras",
        Fa = "Event Bridge for OnLogic cameras",
        Fr = "Event Bridge for OnLogic cameras",
        Tr = "Event Bridge for OnLogic cameras",
        De = "Event Bridge for OnLogic cameras",
        Fi = "Event Bridge for OnLogic cameras",
        He = "Event Bridge for OnLogic cameras",
        Vi = "Event Bridge for OnLogic cameras",
        Pt = "Event Bridge for OnLogic cameras",
        Ko = "Event Bridge for OnLogic cameras",
        Nl = "Event Bridge for OnLogic cameras",
        It = "Event Bridge for OnLogic cameras",
        Ja = "Event Bridge for OnLogic cameras",
        Cs = "Event Bridge for OnLogic cameras",
        Pl = "Event Bridge for OnLogic cameras",
        ZhHant = "Event Bridge for OnLogic cameras",
        ZhHans = "Event Bridge for OnLogic cameras",
        Ru = "Event Bridge for OnLogic cameras"
    };

    /// <summary>
    /// Settings page title; Sv reads "Inställningar" and the rest use English.
    /// </summary>
    public static LanguageContainerModel GetTranslationSettingsPage = new LanguageContainerModel()
    {
        En = "Settings",
        Sv = "Inställningar",
        Ar = "Settings",
        Th = "Settings",
        Es = "Settings",
        Fa = "Settings",
        Fr = "Settings",
        Tr = "Settings",
        De = "Settings",
        Fi = "Settings",
        He = "Settings",
        Vi = "Settings",
        Pt = "Settings",
        Ko = "Settings",
        Nl = "Settings",
        It = "Settings",
        Ja = "Settings",
        Cs = "Settings",
        Pl = "Settings",
        ZhHant = "Settings",
        ZhHans = "Settings",
        Ru = "Settings"
    };

    /// <summary>
    /// Settings page tooltip; Sv has its own sentence, and every other code shares the English
    /// text.
    /// </summary>
    public static LanguageContainerModel GetTranslationSettingsPageToolTips = new LanguageContainerModel()
    {
        En = "Event Bridge for OnLogic settings",
        Sv = "Inställningar för Event Bridge for OnLogic komponenten.",
        Ar = "Event Bridge for OnLogic settings",
        Th = "Event Bridge for OnLogic settings",
        Es = "Event Bridge for OnLogic settings",
        Fa = "Event Bridge for OnLogic settings",
        Fr = "Event Bridge for OnLogic settings",
        Tr = "Event Bridge for OnLogic settings",
        De = "Event Bridge for OnLogic settings",
        Fi = "Event Bridge for OnLogic settings",
        He = "Event Bridge for OnLogic settings",
        Vi = "Event Bridge for OnLogic settings",
        Pt = "Event Bridge for OnLogic settings",
        Ko = "Event Bridge for OnLogic settings",
        Nl = "Event Bridge for OnLogic settings",
        It = "Event Bridge for OnLogic settings",
        Ja = "Event Bridge for OnLogic settings",
        Cs = "Event Bridge for OnLogic settings",
        Pl = "Event Bridge for OnLogic settings",
        ZhHant = "Event Bridge for OnLogic settings",
        ZhHans = "Event Bridge for OnLogic settings",
        Ru = "Event Bridge for OnLogic settings"
    };

    /// <summary>
    /// APIs page title, left as "APIs" in all languages including Sv.
    /// </summary>
    public static LanguageContainerModel GetTranslationAPIsPage = new LanguageContainerModel()
    {
        En = "APIs",
        Sv = "APIs",
        Ar = "APIs",
        Th = "APIs",
        Es = "APIs",
        Fa = "APIs",
        Fr = "APIs",
        Tr = "APIs",
        De = "APIs",
        Fi = "APIs",
        He = "APIs",
        Vi = "APIs",
        Pt = "APIs",
        Ko = "APIs",
        Nl = "APIs",
        It = "APIs",
        Ja = "APIs",
        Cs = "APIs",
        Pl = "APIs",
        ZhHant = "APIs",
        ZhHans = "APIs",
        Ru = "APIs"
    };

    /// <summary>
    /// APIs page tooltip; only Sv differs, with a sentence referring to the component.
    /// </summary>
    public static LanguageContainerModel GetTranslationAPIsPageToolTips = new LanguageContainerModel()
    {
        En = "Event Bridge for OnLogic APIs",
        Sv = "APIs för Event Bridge for OnLogic komponenten.",
        Ar = "Event Bridge for OnLogic APIs",
        Th = "Event Bridge for OnLogic APIs",
        Es = "Event Bridge for OnLogic APIs",
        Fa = "Event Bridge for OnLogic APIs",
        Fr = "Event Bridge for OnLogic APIs",
        Tr = "Event Bridge for OnLogic APIs",
        De = "Event Bridge for OnLogic APIs",
        Fi = "Event Bridge for OnLogic APIs",
        He = "Event Bridge for OnLogic APIs",
        Vi = "Event Bridge for OnLogic APIs",
        Pt = "Event Bridge for OnLogic APIs",
        Ko = "Event Bridge for OnLogic APIs",
        Nl = "Event Bridge for OnLogic APIs",
        It = "Event Bridge for OnLogic APIs",
        Ja = "Event Bridge for OnLogic APIs",
        Cs = "Event Bridge for OnLogic APIs",
        Pl = "Event Bridge for OnLogic APIs",
        ZhHant = "Event Bridge for OnLogic APIs",
        ZhHans = "Event Bridge for OnLogic APIs",
        Ru = "Event Bridge for OnLogic APIs"
    };
}
