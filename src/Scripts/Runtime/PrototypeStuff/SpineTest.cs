/*
 * Inspects Spine animation mixing. Its public methods find a skeleton, switch it to manual update,
 * start AnimationA, transition to AnimationB with an offset of 0.5, and force a pose with Apply.
 * While Logging is on, each Update appends a CSV row with the skeleton time and track 0's chain of
 * entries to an in-memory writer. Turning logging off, by key or by method, writes that text to
 * OutputPath and drops the buffer, so the next session starts with a new header.
 */
using UnityEngine;
using Quantum.Retimed.Util;
using Spine.Unity;
using System.Linq;
using Spine;
using System.IO;

public class SpineTest : MonoBehaviour
{
  public SkeletonAnimation SkeletonAnimation;
  public KeyCode LogginToggleKey = new KeyCode() { };
  public string AnimationA;
  [Range(0f, 2f)]
  public float TimeA;
  public string AnimationB;
  [Range(0f, 2f)]
  public float TimeB;
  [Range(0, 1f)]
  public float Mix;

  public string OutputPath;
  public bool Logging;
  StringWriter contents;

  public void SearchAndAssignSkeletonAnimation()
  {
    SkeletonAnimation = UnityEngine.Object.FindObjectOfType<SkeletonAnimation>();
  }

  public void SetManaulUpdate()
  {
    SkeletonAnimation.ManualUpdate = true;
  }

  public void SetAnimation()
  {
    SpineUtil.SetNewAnimation(SkeletonAnimation, new AnimationData() { Loop = true, Name = this.AnimationA, Offset = 0f, Speed = 1f });
  }

  public void ToggleAutoLogging()
  {
    Logging = !Logging;

    if (!Logging && contents != null)
    {
      PrintLog();
    }
  }

  public void Transition()
  {
    SpineUtil.SetNewAnimation(SkeletonAnimation, new AnimationData() { Loop = true, Name = this.AnimationB, Offset = 0.5f, Speed = 1f });
  }

  // Update is called once per frame
  void Update()
  {
    if(Input.GetKeyDown(LogginToggleKey))
    {
      ToggleAutoLogging();
    }

    if (Logging)
    {
      Log();
    }
  }

  public void Log()
  {
    // Writes one entry's eight columns, then recurses into the entry it is mixing from, so a row
    // grows by eight columns for each level of mixing. Passing null writes the column names
    // instead.
    void WriteTrackEntry(TrackEntry e)
    {
      if(e == null)
      {
        contents.Write("name, trackTime, trackLast, nextTrackLast, timeScale, mixTime, mixDuration, totalAlpha");
        return;
      }

      contents.Write(string.Format("{0}, {1}, {2}, {3}, {4}, ", e.animation.Name, e.trackTime, e.trackLast, e.nextTrackLast, e.timeScale));
      contents.Write(string.Format("{0}, {1}, {2}", e.mixTime, e.mixDuration, e.totalAlpha));

      if (e.MixingFrom != null)
      {
        contents.Write(", ");
        WriteTrackEntry(e.MixingFrom);
      }
    }


    // GetCurrent(0) can return null when track 0 is empty, and then the row gets the column names
    // in place of values.
    var current = SkeletonAnimation.state.GetCurrent(0);
    var from = current?.MixingFrom;

    // The header has three groups of entry columns, which covers the current entry and two mixing
    // levels. Deeper chains write columns past the header.
    if (contents == null)
    {
      contents = new StringWriter();
      contents.Write("Time, ");
      WriteTrackEntry(null);
      contents.Write(", ");
      WriteTrackEntry(null);
      contents.Write(", ");
      WriteTrackEntry(null);
      contents.WriteLine();
    }

    contents.Write(string.Format("{0}, ", SkeletonAnimation.skeleton.Time));
    WriteTrackEntry(current);
    contents.WriteLine();
  }

  public void PrintLog()
  {
    // Expects Log to have created contents first, and clearing it afterwards makes the next Log
    // write a fresh header.
    File.WriteAllText(OutputPath, contents.ToString());
    contents = null;

    UnityEngine.Debug.Log("Finished");
  }

  public void Apply()
  {
    // Update(0) advances the animation state by zero time, and LateUpdate then applies it, so the
    // pose refreshes without moving time.
    SkeletonAnimation.Update(0);
    SkeletonAnimation.LateUpdate();
  }

  public string[] GetAnimationNames()
  {
    if(SkeletonAnimation == null)
    {
      return new string[] { };
    }

    // Returns every animation name from the skeleton data, or an empty array when no skeleton is
    // assigned.
    return SkeletonAnimation.SkeletonDataAsset.GetSkeletonData(false).Animations.ToArray().Select(a => a.Name).ToArray();
  }
}
