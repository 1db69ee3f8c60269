/*
 * Shows one photo tile with like, comment and score counters, and downloads its image whenever the
 * object is enabled. Init stores the data and makes a click open a PhotoWindow. LoadImage shows a
 * throbber while a WWW request runs, then writes the result into the "_Diffuse" texture of the
 * quad's material and passes it to the opened PhotoWindow, if any. OnEnable skips loading while
 * data is null, so a tile enabled before Init loads only on its next enable.
 */
using Chui;
using System.Collections;
using UnityEngine;

public class SinglePhotoElement : MonoBehaviour
{
    public QuadContent creationPhoto;
    public PetTextContent likesCounter;
    public PetTextContent commentsCounter;
    public PetTextContent scoreCounter;

    private BestPhotoElement.Data data;
    private PhotoWindow connectedPhotoWindow;
    private GameObject throbber;
    private Texture2D photo;

    public void Init(BestPhotoElement.Data data)
    {
        this.data = data;
        likesCounter.text = string.Format("[icon:hearth] {0}", data.likesCounter);
        commentsCounter.text = string.Format("{0}", data.commentCounter);
        scoreCounter.text = string.Format("[icon:star]{0}", data.scoreCounter);
        Util.GetEventHandlers(this.gameObject).onClicked.Set((delegate(TouchInfo d)
        {
            openNewPhotoWindow();
            return true;
        }));
    }

    public string GetCreationId()
    {
        return data.id;
    }

    void OnEnable()
    {
        // With no URL nothing is loaded and no throbber is created.
        if (data != null && !string.IsNullOrEmpty(data.photoUrl))
        {
            StartCoroutine("LoadImage", data.photoUrl);
        }
    }

    // Disabling stops the load; its throbber goes with it, and the next OnEnable loads again.
    void OnDisable()
    {
        Destroy(throbber);
    }

    private IEnumerator LoadImage(string url)
    {
        throbber = createLoadingThrobber();
        WWW www = new WWW(url);
        yield return www;
        Destroy(throbber);
        // One 398x517 texture, made at the first load, takes every load; LoadImageIntoTexture then
        // resizes it to the downloaded image.
        if (photo == null) photo = new Texture2D(398, 517);
        // The texture is set on the material first and then read back as the load target, so the
        // downloaded pixels land in the same photo object on every load.
        creationPhoto.GetComponent<Renderer>().material.SetTexture("_Diffuse", photo);
        www.LoadImageIntoTexture(creationPhoto.GetComponent<Renderer>().material.GetTexture("_Diffuse") as Texture2D);
        www.Dispose();
        creationPhoto.material = creationPhoto.GetComponent<Renderer>().material;
        // A window opened before the download finished got the older texture in
        // openNewPhotoWindow; this hands it the loaded one.
        if (connectedPhotoWindow != null)
        {
            connectedPhotoWindow.SetPhotoOnQuadContent(creationPhoto.material.GetTexture("_Diffuse"));
        }
    }

    private GameObject createLoadingThrobber()
    {
        GameObject throbber = @_.windowManager.CreateThrobber(Vector3.one);
        throbber.transform.SetParent(creationPhoto.transform);
        // The throbber is parented to the photo quad and placed slightly in front of it, at -0.1
        // on local z.
        throbber.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        throbber.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f) / 0.008528646f;
        return throbber;
    }

    public PhotoWindow openNewPhotoWindow()
    {
        connectedPhotoWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.photoDetails).GetComponent<PhotoWindow>();
        // The window gets the material's current texture, which is not yet the downloaded photo if
        // the load is still running. The delegate re-reads data.commentCounter whenever the window
        // invokes it.
        connectedPhotoWindow.Init(data, creationPhoto.material.GetTexture("_Diffuse"), delegate
        {
            commentsCounter.text = string.Format("{0}", data.commentCounter);
        });
        return connectedPhotoWindow;
    }
}
