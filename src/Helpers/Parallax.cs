/*
 * Scrolls a sprite along one axis, either by moving the object back to a start point once it
 * leaves the view (simple) or by cloning it into a row of tiles that wrap around (complete). Awake
 * measures the sprite and the main camera's visible world rectangle, then derives the tile count,
 * an entry point just outside one screen edge and an exit point just outside the opposite edge.
 * Start builds the clones and hides the original sprite. While state is MOVE, Update calls move on
 * each tile. move hands a tile that passed the exit point to initPosition, which places it behind
 * its neighbour or at the entry point.
 */
using UnityEngine;
using DG.Tweening;

namespace Helpers
{
    public class Parallax : MonoBehaviour
    {
        public enum ParallaxOrientation { X, Y}
        public enum ParallaxType { simple, complete}

        public ParallaxOrientation parallaxOrientation;
        public ParallaxType parallaxType;
        
        /// <summary>
        /// Holds INIT, MOVE or STOP; an int starts at 0, which is INIT, and only MOVE lets Update
        /// scroll anything.
        /// </summary>
        private int state;
        public static readonly int STOP = 1;
        public static readonly int MOVE = 2;
        public static readonly int INIT = 0;
        public bool reverse = false;
        Tweener tweener;

        float screenWidth, screenHeight, width, height;

        Vector2 pointA, pointB;
        int quantity;
        float originPosition, limitPosition;
        int direction;
        Vector3 tmpPosition;
        GameObject[] tiles;
        Parallax parallax;

        public float velocity = 1;
        public bool autoplay = true;
        public bool autorestart = true;

        #region API

        private void Awake()
        {
            Renderer renderer = gameObject.GetComponent<Renderer>();
            width = renderer.bounds.size.x;
            height = renderer.bounds.size.y;
            // pointB is the top-right corner and pointA the bottom-left corner of the camera view,
            // in world units.
            pointB = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
            pointA = Camera.main.ScreenToWorldPoint(new Vector2(0, 0));

            screenWidth = pointB.x - pointA.x;
            screenHeight = pointB.y - pointA.y;

            // direction -1 moves toward smaller x or y (left or down); reverse flips it to +1. It
            // is fixed here, so it must be set before Awake runs.
            direction = reverse ? 1 : -1;

            if (parallaxOrientation == ParallaxOrientation.X)
            {
                // One more tile than needed to cover the screen, so a tile can enter while the
                // others fill the view: a screen 10 units wide with sprites 4 wide gives
                // CeilToInt(2.5) + 1 = 4 tiles.
                quantity = Mathf.CeilToInt(screenWidth / width) + 1;
                // Without reverse, tiles enter half a sprite beyond the right edge, so a sprite
                // centred there starts fully off screen; with reverse they enter beyond the left
                // edge.
                originPosition = (!reverse) ? pointB.x + width / 2 : pointA.x - width / 2;
                // The exit point mirrors the entry point on the opposite edge, again half a sprite
                // outside, so a tile wraps only once it is fully out of view.
                limitPosition = (!reverse) ? pointA.x - width / 2 : pointB.x + width / 2;
            }
            else if(parallaxOrientation == ParallaxOrientation.Y)
            {
                quantity = Mathf.CeilToInt(screenHeight / height) + 1;
                originPosition = (!reverse) ? pointB.y + height / 2 : pointA.y - height / 2;
                limitPosition = (!reverse) ? pointA.y - height / 2 : pointB.y + height / 2;
            }
            else
            {
                Debug.LogError("Select orientation");
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            tmpPosition = gameObject.transform.position;

            if (parallaxType == ParallaxType.complete)
            {
                tiles = new GameObject[quantity];
                for (int i = 0; i < quantity; i++)
                {
                    if (parallaxOrientation == ParallaxOrientation.X)
                    {
                        // Tile i is laid i widths along the scroll direction from the entry point:
                        // with origin 7, width 4 and direction -1 the tiles sit at 7, 3, -1 and
                        // -5.
                        tmpPosition.x = originPosition + direction * width * i;
                    }
                    else if (parallaxOrientation == ParallaxOrientation.Y)
                    {
                        tmpPosition.y = originPosition + direction * height * i;
                    }
                    tiles[i] = Instantiate(gameObject, tmpPosition, gameObject.transform.rotation);

                    parallax = tiles[i].GetComponent<Parallax>();
                    // The clone's copy of this component is removed, leaving the original as the
                    // component that moves every tile.
                    Destroy(parallax);
                }

                // The original stays active to run Update, but its own sprite is hidden so that
                // only the tiles show.
                gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }

            // Without autoplay, state stays INIT and nothing moves until play is called.
            if (autoplay)
            {
                state = MOVE;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if(state == MOVE)
            {
                if(parallaxType == ParallaxType.complete)
                {
                    for (int i = 0; i < tiles.Length; i++)
                    {
                        move(tiles[i], i);
                    }
                }
                else if (parallaxType == ParallaxType.simple)
                {
                    move(gameObject);
                }
            }
        }
        #endregion

        #region CORE

        /// <summary>
        /// The index i is used only in complete mode, where initPosition needs it to find the
        /// neighbouring tile.
        /// </summary>
        void move(GameObject tile, int i = 0)
        {
            tmpPosition = tile.transform.position;

            if (parallaxOrientation == ParallaxOrientation.X)
            {
                if ((!reverse && tmpPosition.x <= limitPosition) || (reverse && tmpPosition.x >= limitPosition))
                {
                    // tmpPosition is a field shared with initPosition, so after a wrap it already
                    // holds the new start point and the step below continues from there.
                    initPosition(tile, i);
                }
                // The step is frame-rate independent: velocity 2 over a 0.5 s frame moves the tile
                // 1 unit along direction.
                tmpPosition.x += velocity * Time.deltaTime * direction;
            }
            else if (parallaxOrientation == ParallaxOrientation.Y)
            {
                if ((!reverse && tmpPosition.y < limitPosition) || (reverse && tmpPosition.y > limitPosition))
                {
                    initPosition(tile, i);
                }
                tmpPosition.y += velocity * Time.deltaTime * direction;
            }

            tile.transform.position = tmpPosition;
        }
        // calc the next position out of camera
        void initPosition(GameObject tile, int i = 0)
        {
            tmpPosition = tile.transform.position;

            if (parallaxOrientation == ParallaxOrientation.X)
            {
                if (parallaxType == ParallaxType.complete)
                {
                    // The tile is placed one width behind the tile with the next index, wrapping
                    // to tile 0 after the last one. With direction -1 and width 4, a neighbour at
                    // x 5 puts this tile at 9.
                    tmpPosition.x = tiles[((i+1)<tiles.Length) ? (i + 1): 0].transform.position.x + direction * (-1) * width;
                }
                else if (parallaxType == ParallaxType.simple)
                {
                    // A single object simply jumps back to the entry point.
                    tmpPosition.x = originPosition;
                }
            }
            else if (parallaxOrientation == ParallaxOrientation.Y)
            {
                if (parallaxType == ParallaxType.complete)
                {
                    tmpPosition.y = tiles[((i+1)<tiles.Length) ? (i + 1): 0].transform.position.y + direction * (-1) * height;
                }
                else if (parallaxType == ParallaxType.simple)
                {
                    tmpPosition.y = originPosition;
                }
            }
            tile.transform.position = tmpPosition;

            // With autorestart off, the first wrap of any tile stops the whole scroll.
            if (!autorestart)
            {
                state = STOP;
            }
        }
        #endregion

        #region Pulic methods 
        /// <summary>
        /// set the position to begin point
        /// </summary>
        public void setInitPosition()
        {
            // In complete mode this moves the hidden original next to tiles[1] and leaves the
            // clones where they are.
            initPosition(gameObject, 0);
        }
        /// <summary>
        /// Modifies the velocity of the Parallax.
        /// </summary>
        /// <param name="velocity"> velocity </param>
        public void setVelocity(float velocity)
        {
            this.velocity = velocity;
        }
        /// <summary>
        /// Stop the Parallax
        /// </summary>
        public void stop()
        {
            state = STOP;
        }
        /// <summary>
        /// Play the Parallax
        /// </summary>
        public void play()
        {
            // Scrolling resumes from the tiles' current positions.
            state = MOVE;
        }
        /// <summary>
        /// obtains the parameter state, for test
        /// </summary>
        /// <returns></returns>
        public int getState()
        {
            return state;
        }
        #endregion

    }
}
