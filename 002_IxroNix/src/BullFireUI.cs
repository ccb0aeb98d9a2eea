/*
 * Plays a bull-fire effect built from two sprite-sheet animations, shown by moving RawImage UV
 * rects. Tweening in steps the explosion sheet frame by frame on real time. On its third frame the
 * idle fire becomes visible, and a separate coroutine starts cycling it and plays the raging
 * sound. Tweening out fades the idle fire's alpha, waits, then hides it. Setup must run before
 * SetIndex or Animate, because it sets the tile size both use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;
using static IxroNix.Easing;

public class BullFireUI : BasePanelUI
{
    [SerializeField]
    private TileAnimated idleFire = default;
    [SerializeField]
    private TileAnimated explosion = default;

    private Coroutine idleFireRoutine = null;

    /// <summary>
    /// Describes a sheet of tilesX by tilesY frames. The UV rect is sized to one tile, and moving
    /// its position selects a frame, with rows counted down from the top of the texture.
    /// </summary>
    [System.Serializable]
    public class TileAnimated
    {
        [SerializeField]
        private RawImage imageComponent = default;
        [SerializeField]
        private int tilesX = 1;
        [SerializeField]
        private int tilesY = 1;
        [SerializeField]
        private int framerate = 24;
        [SerializeField]
        private bool loop = false;

        public RawImage ImageComponent { get { return imageComponent; } }
        public int Framerate { get { return framerate; } }
        public int Indices { get { return tilesX * tilesY; } }

        float iX = 0f;
        float iY = 1f;

        Vector2 size;
        int lastIndex = -1;
        float startTime;
        bool isPlaying = true;

        public void Setup()
        {
            size = new Vector2(1f / tilesX, 1f / tilesY);
            startTime = Time.unscaledTime;
            SetSize(size);
        }

        public void Animate()
        {
            if (!isPlaying)
                return;

            // The frame comes from elapsed unscaled time, wrapped to the frame count. For example,
            // 0.5 s at 24 fps on a 4x2 sheet gives 12 % 8 = 4.
            int curIndex = (int)((Time.unscaledTime - startTime) * Framerate) % (tilesX * tilesY);
            if (curIndex != lastIndex)
            {
                // When the index wraps around and looping is off, the image is hidden and playback
                // stops.
                if (!loop && curIndex < lastIndex)
                {
                    SetIsPlaying(false);
                    return;
                }

                // The offset uses the running iX/iY counters rather than curIndex, so it moves one
                // tile per change of index, however much time has passed.
                Vector2 offset = new Vector2(iX * size.x, 1f - (size.y * iY));
                iX++;

                // At the end of a row the column resets and the row moves down, going back to the
                // first row after the last one.
                if ((iX / tilesX) == 1)
                {
                    if (tilesY != 1)
                    { iY++; }
                    iX = 0;

                    if (iY > tilesY)
                    { iY = 1f; }
                }

                SetOffset(offset);

                lastIndex = curIndex;
            }
        }

        public void SetIsPlaying(bool state)
        {
            imageComponent.gameObject.SetActive(state);
            isPlaying = state;
            if (state)
                startTime = Time.unscaledTime;
        }

        public void SetIndex(int index)
        {
            // The index is wrapped into range and split into a column and a 1-based row. For
            // example, index 5 on a 4x2 sheet gives column 1, row 2 and offset (0.25, 0).
            index = index %= tilesX * tilesY;
            int newX = index % tilesX;
            int newY = Mathf.FloorToInt((float)index / tilesX) + 1;

            SetOffset(new Vector2(newX * size.x, 1f - (size.y * newY)));
        }

        private void SetOffset(Vector2 offset)
        {
            var rect = imageComponent.uvRect;
            rect.position = offset;
            imageComponent.uvRect = rect;
        }

        private void SetSize(Vector2 size)
        {
            var rect = imageComponent.uvRect;
            rect.size = size;
            imageComponent.uvRect = rect;
        }
    }

    /// <summary>
    /// Steps the idle fire one frame every 1/Framerate real seconds. Nothing in the loop ends it;
    /// it runs until the coroutine is stopped.
    /// </summary>
    IEnumerator Animate()
    {
        int index = 0;

        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.BullRaging, false);

        while (true)
        {
            idleFire.SetIndex(index);

            index++;

            yield return new WaitForRealSeconds(1f / idleFire.Framerate);
        }
    }

    protected override IEnumerator TweenInPanel()
    {
        idleFire.Setup();
        explosion.Setup();

        // White is restored because tweening out faded this image's alpha to zero.
        idleFire.ImageComponent.color = Color.white;
        explosion.ImageComponent.gameObject.SetActive(true);

        // Plays every explosion frame once. The idle fire starts at frame index 2, while the
        // explosion is still playing.
        for (int i = 0; i < explosion.Indices; i++)
        {
            explosion.SetIndex(i);

            if(i ==2)
            {
                idleFire.ImageComponent.gameObject.SetActive(true);
                StartCoroutine(Animate());
            }

            yield return new WaitForRealSeconds(1f / explosion.Framerate);
        }

        explosion.ImageComponent.gameObject.SetActive(false);
    }

    protected override IEnumerator TweenOutPanel()
    {
        // Waits for the alpha fade from 1 to 0 to finish, then a further 0.2 s, before hiding the
        // image.
        yield return new WaitForTween(TweenTG.Tween(idleFire.ImageComponent, Channel.alpha, 1f, 0f, -0.25f, Mode.Linear));
        yield return new WaitForRealSeconds(0.2f);

        idleFire.ImageComponent.gameObject.SetActive(false);
    }
}
