/*
 * Keeps a two-dimensional grid of cells, indexed map[x, y], that records which object sits in each
 * cell and which cells are blocked. It converts between world positions and cell coordinates using
 * the per-axis spacing. Static objects claim every cell of their footprint and are listed in
 * StaticObjects. Dynamic objects claim one cell each and are packed into the front of
 * DynamicObjects. UpdateMap updates all of them and moves a dynamic object's cell reference once
 * its world position crosses into a free cell. DrawMap draws the cells and objects, and path
 * refreshes go to the PathManager that the six-argument constructor builds.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reactor.Objects;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Rendering;
using Reactor.Framework;
using Reactor;

namespace Reactor.AI.Pathing
{
    public class NavGrid
    {
        public NavGridUnit[,] map;
        
        private bool bDrawDebugSprites;

        /// <summary>
        /// World units per cell along X. A cell's world center is at index * spacing + spacing / 2,
        /// with the half taken by integer division.
        /// </summary>
        public int GridXSpacing = 1000;
        public int GridYSpacing = 1000;

        public int mapSizeX = 32;
        public int mapSizeY = 53;

        private Sprite DebugFullSprite;
        private Sprite DebugEmptySprite;
        private Sprite DebugBlockedSprite;
        private SpriteFont DebugFont;

        public GridType gridType;

        protected PathManager pathManager;

        List<BaseObject> debugObs = new List<BaseObject>();

        List<BaseObject> StaticObjects = new List<BaseObject>();
        /// <summary>
        /// Slots 0 to DynamicObjectCount - 1 hold the live dynamic objects with no gaps, and the
        /// capacity equals the number of cells.
        /// </summary>
        BaseObject[] DynamicObjects;
        public int DynamicObjectCount;

        bool enabledDebugSpheres = true;

        protected List<Point> spawnLocations;
        /// <summary>
        /// Allocates map without filling its cells and creates no PathManager, so cells must be
        /// assigned before any query, and refreshPathing needs the other constructor.
        /// </summary>
        public NavGrid(int Width, int Height, int GridSizeX, int GridSizeY)
        {
            mapSizeX = Width;
            mapSizeY = Height;
            GridXSpacing = GridSizeX;
            GridYSpacing = GridSizeY;
            
            map = new NavGridUnit[mapSizeX, mapSizeY];

            // set max number of dynamic objects
            DynamicObjects = new BaseObject[mapSizeX * mapSizeY];
        }

        /// <summary>
        /// Unlike the shorter constructor, this fills every cell with an empty NavGridUnit. The
        /// PathManager is built only after map is ready, since it receives this grid.
        /// </summary>
        public NavGrid(int Width, int Height, int GridSizeX, int GridSizeY, ref List<Point> baseLocations, ref List<Point> spawnLocations)
        {
            mapSizeX = Width;
            mapSizeY = Height;
            GridXSpacing = GridSizeX;
            GridYSpacing = GridSizeY;



            map = new NavGridUnit[mapSizeX, mapSizeY];
            this.spawnLocations = spawnLocations;

            for (int i = 0; i < mapSizeX; i++)
            {
                for (int j = 0; j < mapSizeY; j++)
                {
                    map[i, j] = new NavGridUnit();
                }
            }

            // setup path manager
            pathManager = new PathManager(this, ref baseLocations, ref spawnLocations);

            // set max number of dynamic objects
            DynamicObjects = new BaseObject[mapSizeX * mapSizeY];
        } 
        

        public bool refreshPathing()
        {
            return pathManager.refreshPathing();
           
        }

        public void LoadContent()
        {
        
        }

        /// <summary>
        /// Gives null instead of throwing when x or y falls outside the map, so callers must check
        /// the out value.
        /// </summary>
        public void getNavGridUnit(int x, int y, out NavGridUnit gridSpace)
        {
            if (x<0 || y<0 || x>=mapSizeX || y>=mapSizeY)
            {
                gridSpace = null;
            }
            else
            {
            
                gridSpace = map[x, y];
            }
        }

        /*******************************/
        /** Grid Conversions */
        /*******************************/


        public Point ConvertToGridCoords(Vector2 position)
        {

            // The int cast truncates toward zero. With spacing 1000, a position of (2500, 999)
            // gives cell (2, 0), and any coordinate between -1000 and 0 also lands in cell 0.
            return new Point((int)(position.X / GridXSpacing), (int)(position.Y / GridYSpacing));
        }
        public void ConvertToGridCoords(Vector3 position, out int X, out int Z)
        {
            X = (int)(position.X / GridXSpacing);
            Z = (int)(position.Y / GridYSpacing);
        }
        public Point ConvertToGridPoint(Vector3 position)
        {
            Point gridPoint = Point.Zero;
            gridPoint.X = (int)(position.X / GridXSpacing);
            gridPoint.Y = (int)(position.Y / GridYSpacing);
            return gridPoint;
        }

        public void ConvertToWorldCoords(Point p, out Vector2 position)
        {
            ConvertToWorldCoords(p.X, p.Y, out position);
        }
        public void ConvertToWorldCoords(float X, float Y, out Vector2 position)
        {

            position = ConvertToWorldCoords(X, Y);
        }

        public Vector2 ConvertToWorldCoords(float X, float Y)
        {
            // Returns the cell center: with spacing 1000, cell (2, 3) maps to (2500, 3500). For
            // odd spacings, GridXSpacing / 2 rounds the half down.
            return new Vector2(X * GridXSpacing + GridXSpacing / 2, Y * GridYSpacing + GridYSpacing / 2);
        }

        public Vector2 ConvertToWorldCoords(Point point)
        {
            return ConvertToWorldCoords(point.X, point.Y);
        }

        /*******************************/
        /** Grid Query methods */
        /*******************************/

        public bool IsPointValid(int x, int y)
        {
            if (x < 0 || y < 0 || x >= mapSizeX || y >= mapSizeY)
            {
                return false;
            }
            return true;
        }

        public BaseObject GetGridUnit(int GridX, int GridY)
        {
            if (!this.IsPointValid(GridX, GridY))
            {
                return null;
            }

            return map[GridX, GridY].objectReference;
        }


        /*******************************/
        /** Grid manipulation */
        /*******************************/

        public bool IsGridSpaceOccupied(int GridX, int GridY)
        {
            // A cell counts as occupied when it is outside the map, blocked or holds an object.
            if (!IsPointValid(GridX, GridY) || map[GridX, GridY].bIsBlocked || GetGridUnit(GridX, GridY) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests the footprint rectangle whose lowest corner is (GridX, GridY), and any out-of-map,
        /// blocked or filled cell fails it. For example, a 2x2 object at x = 31 on a 32-wide map is
        /// reported occupied because column 32 lies outside.
        /// </summary>
        public bool IsGridSpaceOccupied(BaseObject unit, int GridX, int GridY)
        {
            // check all grid spaces for this object
            for (int x = 0; x < unit.Grid_FootPrintX; x++)
            {
                for (int y = 0; y < unit.Grid_FootPrintY; y++)
                {
                    if (IsGridSpaceOccupied(GridX + x, GridY + y))
                        return true;
                }
            }
            return false;
        }
        public bool SetGridAsBlocked(int GridX, int GridY)
        {
            // Out-of-map coordinates count as occupied, so this returns false rather than indexing
            // past the array. A cell that holds an object cannot be blocked either.
            if (this.IsGridSpaceOccupied(GridX, GridY))
            {
                return false;
            }

            map[GridX, GridY].bIsBlocked = true;

            return true;
        }

        
        /// <summary>
        /// Removes a static object from the grid, its actually still there, but it not considerd for grid calculations
        /// </summary>
        /// <param name="GridX"></param>
        /// <param name="GridY"></param>
        /// <returns></returns>
        public bool RemoveStaticObject(int GridX, int GridY)
        {
            // setup all grid spaces for this object
            BaseObject Grid_Object = GetGridUnit(GridX, GridY);
            if (Grid_Object == null)
                return false;
        
            // Any one cell of the object finds it, and clearing starts from its stored
            // Grid_Position, so every footprint cell is released, not just the one passed in.
            for (int x = 0; x < Grid_Object.Grid_FootPrintX; x++)
            {
                for (int y = 0; y < Grid_Object.Grid_FootPrintY; y++)
                {
                    map[Grid_Object.Grid_Position.X + x, Grid_Object.Grid_Position.Y + y].objectReference = null;
                }
            }

            StaticObjects.Remove(Grid_Object);

            return true;
        }

        public bool PlaceStaticObject(BaseObject unit, int GridX, int GridY)
        {
            // The whole footprint is checked first, so nothing is written when any cell is taken;
            // the writes below rely on every footprint cell existing.
            if (IsGridSpaceOccupied(unit, GridX, GridY))
            {
                return false;
            }

            // setup all grid spaces for this object
            for (int x = 0; x < unit.Grid_FootPrintX; x++)
            {
                for (int y = 0; y < unit.Grid_FootPrintY; y++)
                {
                    map[GridX + x, GridY + y].objectReference = unit;
                }
            }

            StaticObjects.Add(unit);

            // Grid_Position is the lowest corner cell, and the world position is that cell's
            // center, not the center of the footprint.
            unit.Grid_Position = new Point(GridX, GridY);
            unit.SetPosition(ConvertToWorldCoords(unit.Grid_Position));

            return true;
        }

        public bool PlaceDynamicObject(BaseObject unit, int GridX, int GridY)
        {
            // Only one cell is tested because a dynamic object claims a single cell whatever its
            // footprint. Out-of-map cells count as occupied, so they are rejected here.
            if (this.IsGridSpaceOccupied(GridX, GridY))
            {
                return false;
            }

            map[GridX, GridY].objectReference = unit;
            DynamicObjects[DynamicObjectCount] = unit;
            DynamicObjectCount++;

            unit.Grid_Position = new Point(GridX, GridY);
            unit.SetPosition(ConvertToWorldCoords(unit.Grid_Position));

            return true;
        }

        /// <summary>
        /// Clears the cell and takes the object out of DynamicObjects, moving the last one into its
        /// slot.
        /// </summary>
        public bool RemoveDynamicObject(Point gridPos)
        {
            // Searches only the live prefix for whatever object the cell references. If the cell
            // is empty or holds a static object, nothing matches and only the cell is cleared.
            int index = System.Array.IndexOf(DynamicObjects, map[gridPos.X, gridPos.Y].objectReference, 0, DynamicObjectCount);
            if (index >= 0)
            {
                // Swap-remove: the last live object fills the gap, so order changes. With [A, B,
                // C] and A removed, the array becomes [C, B, null] and the count drops to 2.
                DynamicObjects[index] = DynamicObjects[--DynamicObjectCount];
                DynamicObjects[DynamicObjectCount] = null;
            }
            map[gridPos.X, gridPos.Y].objectReference = null;

            return true;
        }

        public void SetGridUnitDebugSprites(Sprite Full, Sprite Empty, Sprite Blocked, SpriteFont debugFont)
        {
            bDrawDebugSprites = true;
            DebugFullSprite = Full;
            DebugEmptySprite = Empty;
            DebugBlockedSprite = Blocked;
            DebugFont = debugFont;
        }

        /// <summary>
        /// Moving objects update before static ones; an object takes its new cell only when that
        /// cell is inside the map, not blocked and empty, otherwise its grid position stays behind.
        /// </summary>
        public void UpdateMap(float dt)
        {
            for (int i = 0; i < DynamicObjectCount; i++)
            {
                if (DynamicObjects[i] != null)
                {
                    DynamicObjects[i].Update(dt);
                    // The object is reached through the cell at its recorded Grid_Position, so
                    // that cell must still reference it.
                    NavGridUnit navUnit = map[DynamicObjects[i].Grid_Position.X, DynamicObjects[i].Grid_Position.Y];
                    // Converts the world position reached after Update; with spacing 1000, moving
                    // from x = 1999 to x = 2001 changes the column from 1 to 2.
                    Point newGridPos = ConvertToGridPoint(navUnit.objectReference.Position);
                    Point oldGridPos = navUnit.objectReference.Grid_Position;

                    // check to see if there's movement the turns into an actual grid movement
                    if (oldGridPos != newGridPos)
                    {
                        if (IsPointValid(newGridPos.X, newGridPos.Y))
                        {
                            if (!IsGridSpaceOccupied(newGridPos.X, newGridPos.Y))
                            {
                                // The new cell is filled before the old one is cleared, and
                                // Grid_Position is updated so that the next frame finds the object
                                // in its new cell.
                                map[newGridPos.X, newGridPos.Y].objectReference = navUnit.objectReference;
                                map[newGridPos.X, newGridPos.Y].objectReference.Grid_Position = newGridPos;
                                map[oldGridPos.X, oldGridPos.Y].objectReference = null;
                            }
                        }
                    }
                }
            }


            foreach (BaseObject ob in StaticObjects)
            {
                ob.Update(dt);
            }

        }

        /// <summary>
        /// Draws each cell with the blocked sprite, or else the full sprite if it holds an object,
        /// or else the empty one, followed by its "x,y" label. The sprites and font come from
        /// SetGridUnitDebugSprites and must be set before this runs.
        /// </summary>
        public void DrawDebugSprites()
        {
            Vector2 spritePos;
            for (int x = 0; x < this.mapSizeX; x++)
            {
                for (int y = 0; y < this.mapSizeY; y++)
                {


                    spritePos = this.ConvertToWorldCoords(x, y);
                    if (map[x, y].bIsBlocked)
                    {
                        DebugBlockedSprite.SetPosition(spritePos);
                        DebugBlockedSprite.Draw();
                    }
                    else if (map[x, y].objectReference != null)
                    {
                        DebugFullSprite.SetPosition(spritePos);
                        DebugFullSprite.Draw();
                    }
                    else
                    {
                        DebugEmptySprite.SetPosition(spritePos);
                        DebugEmptySprite.Draw();
                    }                    
                    Render.g_Render.DrawString(x + "," + y, DebugFont, spritePos, Microsoft.Xna.Framework.Color.White);
                }
            }
        }
        /// <summary>
        /// The outer loop runs over rows and the inner loop over columns, so here x is the row and
        /// y the column, which is why map is read as [y, x].
        /// </summary>
        public void DrawMap()
        {
            Vector2 spritePos;
            for (int x = 0; x < this.mapSizeY; x++)
            {
                for (int y = 0; y < this.mapSizeX; y++)
                {

                    if (bDrawDebugSprites)
                    {
                        spritePos = this.ConvertToWorldCoords(y, x);
                        if (map[y, x].bIsBlocked)
                        {
                            DebugBlockedSprite.SetPosition(spritePos);
                            DebugBlockedSprite.Draw();
                        }
                        else if (map[y, x].objectReference != null)
                        {
                            DebugFullSprite.SetPosition(spritePos);
                            DebugFullSprite.Draw();
                        }
                        else
                        {
                            DebugEmptySprite.SetPosition(spritePos);
                            DebugEmptySprite.Draw();
                        }



                        Render.g_Render.DrawString(y + "," + x, DebugFont, spritePos, Microsoft.Xna.Framework.Color.White);

                    }


                    // An object is drawn once for each cell that references it. A 2x2 static
                    // object is therefore drawn four times here and once more in the StaticObjects
                    // loop below.
                    if (map[y, x].objectReference != null)
                    {
                        map[y, x].objectReference.Draw();
                    }
                    
                }

            }

            foreach (BaseObject ob in StaticObjects)
            {
                ob.Draw();
            }
        }
    }
}
