/*
 * Controls a full-screen fade image and a pause menu. Start begins fully black and fades out,
 * while FadeOn fades to black or white and shows FadeMenu once the image is over half opaque.
 * Escape toggles a pause menu that freezes time, but only while no fade-in is running. Other
 * scripts reach it through the static instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeControl : MonoBehaviour
{
    public static FadeControl instance;

    [SerializeField] private GameObject Menu;
    [SerializeField] private GameObject FadeMenu;
    [SerializeField] private Text FadeText;
    [SerializeField] private Image Fade;

    [SerializeField] private float FadeOffSpeed = .3f;
    [SerializeField] private float FadeOnSpeed = .3f;

    private Color color;
    private Color FadeTextColor;

    private bool _fade;
    private bool openMenu;
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        FadeTextColor = Color.black;
        FadeTextColor.a = 0f;
        color = Color.black;
        color.a = 1f;

        Fade.color = color;
        FadeOff();
    }

    void Update()
    {
        if (_fade)
        {
            // Each frame closes FadeOnSpeed * deltaTime of the gap, for example 0.3 * 0.016 ≈
            // 0.5%, so reaching alpha 0.5 from 0 takes about 2.3 s.
            color.a = Mathf.Lerp(color.a, 1, FadeOnSpeed * Time.deltaTime);
            if(openMenu && color.a > .5)
            {
                FadeMenu.SetActive(true);
            }
        }
        else
            color.a = Mathf.Lerp(color.a, 0, FadeOffSpeed * Time.deltaTime);


        Fade.color = color;

        // The text alpha follows the image, but its color stays black, and it is made visible only
        // by a white fade.
        FadeTextColor.a = color.a;
        FadeText.color = FadeTextColor;

        // While fading in, the pause menu is forced shut and time runs normally, so a pause cannot
        // freeze the fade.
        if (!_fade)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (!Menu.activeSelf)
                {
                    Menu.SetActive(true);
                    Time.timeScale = 0;
                }
                else
                {
                    Menu.SetActive(false);
                    Time.timeScale = 1;
                }
            }
        }
        else
        {
            Menu.SetActive(false);
            Time.timeScale = 1;
        }
    }

    public void FadeOff()
    {
        _fade = false;
    }

    public void CloseMenu()
    {
        Menu.SetActive(false);
        Time.timeScale = 1;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ReloadLevel()
    {
        // A restart from the pause menu must not carry the paused time into the new scene.
        Time.timeScale = 1;
        SceneManager.LoadScene("GameScene");
    }
    /// <summary>
    /// Alpha restarts at 0 in the chosen color; openMenu is never cleared, so FadeMenu opens once
    /// alpha passes 0.5.
    /// </summary>
    public void FadeOn(bool white)
    {
        if (white)
        {
            FadeText.gameObject.SetActive(true);
            color = Color.white;
            color.a = 0;
        }
        else
        {
            color = Color.black;
            color.a = 0;
        }

        _fade = true;
        openMenu = true;
    }
}
