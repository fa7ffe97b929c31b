/*
 * Tests collectibles end to end. A chapter 1 pickup posts its sound, is reported once to
 * SteamworksManager, plays PickUp, then hides and writes the coll.macrotis save. After a restart
 * the gallery and viewer show it and the replayed level no longer has it. Other tests call Collect
 * directly on the menu's CollectibleManager to check report order, the unlock of id 13, an image
 * entry in the viewer, and starting over from an unreadable save.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CollectibleTests
{
    /// <summary>
    /// Gallery buttons are found by name under Canvas/Collectibles.
    /// </summary>
    static Button Gallery(int id) { return Ch1.UI("Canvas/Collectibles/Collectible " + id).GetComponent<Button>(); }

    static void OpenGallery()
    {
        Play.Click("Extras");
        Play.Click("Collectibles");
    }

    [Fact]
    public void APickupIsSavedReportedShownInTheGalleryAndHiddenOnReplay()
    {
        string saves = Play.Fresh();
        Play.NewGame();
        GameObject pickup = GameObject.Find("Collectible");
        Ch1.RunTo(16);
        Assert.Contains("PostEvent Collectible on Collectible", AkSoundEngine.log);
        // Exactly one report, id 0 in chapter 1.
        Assert.Equal(new[] { (0, 1) }, SteamworksManager.instance.collectibles);
        Assert.True(pickup.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PickUp"));
        // The pickup and its Wind child stay active while PickUp plays, and the pickup is
        // deactivated within 2 s.
        Assert.True(pickup.activeSelf && pickup.transform.Find("Wind").gameObject.activeSelf);
        Play.For(2);
        Assert.False(pickup.activeSelf);
        Assert.True(File.Exists(Path.Combine(saves, "coll.macrotis")));

        Ch1.Restart(saves);
        OpenGallery();
        CollectibleManager manager = CollectibleManager.instance;
        Assert.True(Gallery(0).interactable);
        Assert.Same(manager.collectibles[0].thumbnail, Gallery(0).GetComponent<Image>().sprite);
        // Uncollected id 1 is disabled and shows the locked thumbnail.
        Assert.False(Gallery(1).interactable);
        Assert.Same(manager.lockedThumbnail, Gallery(1).GetComponent<Image>().sprite);
        Play.Click("Collectible 0");
        Assert.Equal("Fragment 1", Ch1.UI("Canvas/CollectibleViewer/Title").GetComponent<Text>().text);
        Assert.Equal("A piece of a forgotten tale (1/14).", GameObject.Find("Text").GetComponent<Text>().text);
        Assert.False(Ch1.UI("Canvas/CollectibleViewer/Image").activeSelf);

        // Three Backs lead out of the viewer, gallery and extras to the panel with Continue.
        Play.Click("Back");
        Play.Click("Back");
        Play.Click("Back");
        Ch1.Start("Continue");
        Assert.NotNull(GameObject.Find("Room0"));
        Assert.Null(GameObject.Find("Collectible"));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void EachFindIsReportedOnceWithItsChapterAndAllThirteenUnlockTheLast()
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.For(0.1f);
        CollectibleManager manager = CollectibleManager.instance;
        for (int id = 0; id < 12; id++) manager.Collect(id);
        // Collecting 0 again adds no report, so after ids 0 to 11 there are 12 distinct finds and
        // 13 stays locked until 12 is collected.
        manager.Collect(0);
        Assert.False(manager.isUnlocked(13));
        manager.Collect(12);
        Assert.True(manager.isUnlocked(13));
        // The 13 reports arrive in id order with chapters 1 to 4.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4 }, SteamworksManager.instance.collectibles.Select(c => c.chapter));
        Assert.Equal(Enumerable.Range(0, 13), SteamworksManager.instance.collectibles.Select(c => c.id));
    }

    [Fact]
    public void AnImageCollectibleShowsItsImageWithoutTitle()
    {
        Play.Fresh();
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        CollectibleManager.instance.Collect(1);
        CollectibleManager.instance.Collect(2);
        OpenGallery();
        Play.Click("Collectible 1");
        // Collectible 1 is opened and closed first, so the checks on 2 run on a reopened viewer.
        Play.Click("Back");
        Play.Click("Collectible 2");
        Assert.True(Ch1.UI("Canvas/CollectibleViewer/Image").activeSelf);
        Assert.Same(CollectibleManager.instance.collectibles[2].image, GameObject.Find("Image").GetComponent<Image>().sprite);
        Assert.False(Ch1.UI("Canvas/CollectibleViewer/Text").activeSelf);
        Assert.Equal("", GameObject.Find("Title").GetComponent<Text>().text);
    }

    [Fact]
    public void AnUnreadableSaveStartsAnew()
    {
        string saves = Play.Fresh();
        // With the file unreadable, the manager starts with nothing collected, and the next
        // Collect rewrites the file with an id element.
        File.WriteAllText(Path.Combine(saves, "coll.macrotis"), "not a save");
        SceneManager.LoadScene(0);
        Play.Until(Ch1.MenuShown);
        Assert.True(CollectibleManager.instance.isVisible(0));
        CollectibleManager.instance.Collect(0);
        Assert.False(CollectibleManager.instance.isVisible(0));
        Assert.Contains("<id>0</id>", File.ReadAllText(Path.Combine(saves, "coll.macrotis")));
        Assert.Empty(EngineLoop.errors);
    }
}
