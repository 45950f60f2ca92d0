/*
 * Builds and renders the clipping masks for a model. init groups draw data that share the same set
 * of mask IDs into one ClipContext and links each clipped draw context to it. setupClip runs per
 * frame: it measures what each context clips, packs the contexts in use into cells of the four
 * color channels of one square texture, and draws every mask into it. The texture comes from a
 * static per-frame pool of Unity temporary render textures, so all managers share the pool, and a
 * texture used in one frame is handed out again in the next. The static scratch matrices and
 * rectangles are likewise shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
    class ClippingManagerUnity
    {
        internal ClippingManagerUnity()
        {

        }


        /// <summary>
        /// Set by setupClip to the texture this manager's masks are drawn into. It keeps the last
        /// one until a later frame draws masks again or it is released.
        /// </summary>
        internal RenderTexture maskRenderTexture;

        /// <summary>
        /// The texture belongs to the shared temporary pool, which releases it once no frame asks
        /// for it, so only this manager's reference is dropped. A repeated call returns early.
        /// </summary>
        internal void ReleaseMaskTexture()
        {
            if (maskRenderTexture == null) return;

            maskRenderTexture = null;
        }



        ////////////////////////////////////////////////
        //ClippingManagerUnity内部で使われる変数
        ///////////
        const int NOT_USED_FRAME = -100;
        /// <summary>
        /// One entry per distinct set of mask IDs, in the order init first meets them;
        /// setupLayoutBounds assigns cells in this same order.
        /// </summary>
        internal List<ClipContext> clipContextList = new List<ClipContext>();
        /// <summary>
        /// A separate draw parameter object, built with the flag true, that setupClip uses only to
        /// draw the masks into the texture.
        /// </summary>
        DrawParam_Unity drawParamClip = new DrawParam_Unity(true);
        /// <summary>
        /// One mask layer per RGBA channel; CHANNEL_COLORS holds the matching color for each
        /// channel.
        /// </summary>
        internal const int CHANNEL_COUNT = 4;
        internal const bool RENDER_TEXTURE_USE_MIPMAP = false;
        internal const FilterMode RENDER_TEXTURE_FILTER_MODE = FilterMode.Bilinear;
        static bool firstError_clipInNotUpdate = true;
        /// <summary>
        /// Static, so the availability check in init runs once per process, at the first model that
        /// has clipping.
        /// </summary>
        static bool firstError_isProIfUnity4 = true;
        //----------------------------------




        ////////////////////////////////////////////////
        //計算で使われる領域
        ///////////
        static LDMatrix44 tmpModelToViewMatrix = new LDMatrix44();
        /// <summary>
        /// Static scratch values, overwritten for each context in setupClip and shared by all
        /// instances, so they carry nothing between calls.
        /// </summary>
        static LDMatrix44 tmpMatrix2 = new LDMatrix44();
        static LDMatrix44 tmpMatrixForMask = new LDMatrix44();
        static LDMatrix44 tmpMatrixForDraw = new LDMatrix44();
        static LDPointF tmpPt;
        static LDRectF tmpBoundsOnView;
        static LDRectF tmpBoundsOnModel;
        //----------------------------------

        
        ////////////////////////////////////////////////
        //解放処理
        ///////////
        internal void releaseClipManager()
        {
            // Frees what the mask draw parameter holds; the pooled textures are released
            // separately through the static methods.
            drawParamClip.releaseDrawParam_testImpl();
        }
        //----------------------------------


        ////////////////////////////////////////////////
        //初期化
        ///////////
        internal void init(ModelContext mc, List<IDrawData> drawDataList, List<IDrawContext> drawContextList)
        {
            // Records whether any draw data of this model is clipped, which decides below whether
            // the availability check runs.
            bool hasClip = false;
            for (int dtid = 0; dtid < drawDataList.Count; dtid++)
            {
                // A draw data without a clip ID list is not clipped and gets no context.
                DrawDataID[] clips = ((ADrawData)drawDataList[dtid]).getClipIDList();

                if (clips == null) continue;

                // Draws whose mask ID sets match, in any order, share one context, so each mask is
                // drawn once per frame for all of them.
                ClipContext clipContext = findSameClip(clips);
                if (clipContext == null)
                {
                    clipContext = new ClipContext(this, mc, clips);
                    clipContextList.Add(clipContext);
                }

                DrawDataID drawDataID = drawDataList[dtid].getDrawDataID();
                int drawDataIndex = mc.getDrawDataIndex(drawDataID);

                // The clipped draw's index joins the context, so calcClippedDrawTotalBounds can
                // measure it each frame.
                clipContext.addClippedDrawData(drawDataID, drawDataIndex);

                // Links the draw's context by the same position dtid in both lists, so
                // drawContextList must line up with drawDataList.
                drawContextList[dtid].clipBufPre_clipContext = clipContext;
                hasClip = true;
            }


            if(firstError_isProIfUnity4 &&
                hasClip)
            {
                firstError_isProIfUnity4 = false;
                if (!UtUnity.isClippingMaskAvailable())
                {
                    Debug.LogError("Clipping mask is not supported with Unity4 Free.\nPlease use Unity4 Pro or Unity5.");
                }
            }
        }

        /// <summary>
        /// Returns the first context whose ID list has the same length as clips and each of whose
        /// IDs appears in clips, compared with ==, or null. Example: a stored {A, B} matches a new
        /// {B, A}.
        /// </summary>
        ClipContext findSameClip(DrawDataID[] clips)
        {
            for (int i = 0; i < clipContextList.Count; i++)
            {
                ClipContext clipcontext = clipContextList[i];
                int count = clipcontext.clipIDList.Length;
                if (count != clips.Length) continue;

                int sameCount = 0;
                for (int j = 0; j < count; j++)
                {
                    DrawDataID clipDrawDataID = clipcontext.clipIDList[j];
                    for (int k = 0; k < count; k++)
                    {
                        if (clips[k] == clipDrawDataID)
                        {
                            ++sameCount;
                            break;
                        }
                    }
                }

                if (sameCount == count)
                {
                    return clipcontext;
                }
            }
            return null;
        }
        //----------------------------------





        ////////////////////////////////////////////////
        //クリッピング用バッファ確保
        ///////////
        internal class RenderTextureRes
        {
            /// <summary>
            /// A pooled texture and the frame of its last hand-out; NOT_USED_FRAME with a null tex
            /// marks a released slot.
            /// </summary>
            internal RenderTexture tex;
            internal int frameNo = NOT_USED_FRAME;

            internal RenderTextureRes(int frameNo, RenderTexture tex)
            {
                this.tex = tex;
                this.frameNo = frameNo;
            }
        }


        /// <summary>
        /// Static pool shared by every manager. Released slots stay in the list until
        /// releaseAllRenderTextures clears it.
        /// </summary>
        static List<RenderTextureRes> maskTextures = new List<RenderTextureRes>();
        /// <summary>
        /// Frame of the last call, so the release pass runs only on the first call of each frame.
        /// </summary>
        static int lastFrameCount = -1;
        /// <summary>
        /// Count of textures currently taken from Unity's temporary pool and not yet returned.
        /// </summary>
        static int totalTexCount = 0;


        /// <summary>
        /// Hands out one texture per call: one last used in the previous frame if any is left, else
        /// a new one. A texture handed out is stamped with the current frame, so calls in the same
        /// frame never get the same one. Example: frame 10 makes two calls and creates two
        /// textures; frame 11 makes one call and reuses the first; at frame 12's first call the
        /// second, last used in frame 10, is released.
        /// </summary>
        public static RenderTexture getMaskRenderTexture()
        {
            // 関数が呼ばれたフレーム番号を取得する
            int currFrame = Time.frameCount;
            if (currFrame != lastFrameCount)
            {
                // そのフレームで初めて呼ばれた時にだけ解放処理する。
                lastFrameCount = currFrame;

                // 前回解放処理をしてから使われていなければ解放する。
                releaseUnusedRenderTextures();
            }

            RenderTexture ret = null;

            foreach (RenderTextureRes res in maskTextures)
            {
                // After the release pass, only textures stamped one frame ago or this frame
                // remain, and only the former are taken.
                if (res.tex != null && res.frameNo == currFrame - 1)
                {
                    res.frameNo = currFrame;
                    ret = res.tex;
                    break;
                }
            }
            if (ret == null)
            {
                // 見つからなかった場合は、新しく作る。
                int size = Live2D.getClippingMaskBufferSize();
                // Square, with no depth buffer, 32-bit ARGB, its side taken from the global
                // clipping mask buffer size.
                ret = RenderTexture.GetTemporary(size, size, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
                maskTextures.Add(new RenderTextureRes(currFrame, ret));
                ret.filterMode = RENDER_TEXTURE_FILTER_MODE;
                ++totalTexCount;
            }

            return ret;
        }



        /**
         * 最後に使われたのが2フレーム前のテクスチャを解放する。
         * これにより、フレームに応じて必要な分のテクスチャを動的にメモリに配置して使い回すシステムになる。
         */
        public static void releaseUnusedRenderTextures()
        {
            // A texture not requested in the previous frame (frameNo currFrame - 2 or older, as
            // after frames with no request at all) goes back to Unity's temporary pool. Its entry
            // stays in the list with tex null, which the lookup skips.
            int currFrame = Time.frameCount;

            foreach (RenderTextureRes res in maskTextures)
            {
                if (res.tex != null && res.frameNo <= currFrame - 2)
                {
                    RenderTexture.ReleaseTemporary(res.tex);
                    res.frameNo = NOT_USED_FRAME;
                    res.tex = null;
                    --totalTexCount;
                }
            }
        }



        /**
         * 全てのテクスチャを解放する。
         */
        public static void releaseAllRenderTextures()
        {

            // Returns every held texture to Unity's pool and empties the list, so the next
            // getMaskRenderTexture call creates fresh ones.
            foreach (RenderTextureRes res in maskTextures)
            {
                if (res.tex != null)
                {
                    RenderTexture.ReleaseTemporary(res.tex);
                    res.frameNo = NOT_USED_FRAME;
                    res.tex = null;
                    --totalTexCount;
                }
            }
            maskTextures.Clear();
        }

        //////////////////////////////////////////////////
        //クリッピング用バッファ確保
        ///////////
        internal void setupClip(ModelContext mc, DrawParam_UnityBase dp2)
        {
            // Counts the contexts that have anything to clip this frame; only these get a cell,
            // and only when there is at least one is a texture fetched.
            int maskUsingCount = 0;

            //全てのクリッピングコンテキストについて、
            //クリップ対象のメッシュの総バウンディングボックスを計算する
            for (int i = 0; i < clipContextList.Count; i++)
            {
                ClipContext cc = clipContextList[i];
                calcClippedDrawTotalBounds(mc, cc);
                if (cc.isUsing)
                {
                    maskUsingCount++;
                }
            }


            if (maskUsingCount > 0)
            {
                // The current render target is kept so it can be restored once the masks are
                // drawn.
                RenderTexture lastRT = RenderTexture.active;

                maskRenderTexture = ClippingManagerUnity.getMaskRenderTexture();
                
                // The mask pass starts from the caller's matrix and textures, so masks are drawn
                // with the same textures as the model.
                float[] currentMatrix = dp2.getMatrix();

                //maskDp はAndroidから踏襲したため、setupDrawではなく独自に初期化呼び出ししている。
                drawParamClip.setupDraw();
                drawParamClip.setMatrix(currentMatrix);
                List<Texture2D> textures = dp2.getTextures();
                for (int i2 = 0; i2 < textures.Count; i2++)
                {
                    drawParamClip.setTexture(i2, textures[i2]);
                }

                // マスクの配置を決める
                setupLayoutBounds(maskUsingCount);

                //指定のRenderTextureに対して描画するようにする
                maskRenderTexture.DiscardContents(true, true);  // 転送の必要がないので高速化
                RenderTexture.active = maskRenderTexture;
                // Clears color to white and leaves depth alone.
                GL.Clear(false, true, Color.white);


                //全てのクリッピングコンテキストを配置するレイアウト。
                for (int cci = 0; cci < clipContextList.Count; cci++)
                {
                    ClipContext cc = clipContextList[cci];
                    // A context with nothing to clip this frame has no cell and is not drawn.
                    if (!cc.isUsing) continue;
                    // calucurate matrix
                    LDRectF allClippedDrawRect = cc.allClippedDrawRect; //モデル座標上の矩形、範囲内すべてのマスク対象物を含む

                    LDRectF layout = cc.layoutBounds;

                    float margin = 0.05f;

                    //切り抜いたdrawDataが表示される表示領域
                    tmpBoundsOnModel.setRect(allClippedDrawRect);
                    //  marginを少し大きめ=基準点がぎりぎりにあった時にも表示が途切れないように
                    tmpBoundsOnModel.expand(allClippedDrawRect.width * margin, allClippedDrawRect.height * margin);

                    // Fits the widened bounds into the cell. For example, a cell 0.5 wide and
                    // widened bounds 200 wide give scaleX 0.0025.
                    float scaleX = layout.width / tmpBoundsOnModel.width;
                    float scaleY = layout.height / tmpBoundsOnModel.height;

                    // Read from the last call up, as applied to a point: shift by the widened
                    // bounds' origin, scale into the cell, offset to the cell's corner, then map
                    // 0..1 to -1..1. Example: cell x 0.5, width 0.5, bounds x -10, width 200: x
                    // -10 goes to 0.5, then 0; x 190 goes to 1.0, then 1.
                    tmpMatrix2.identity();
                    tmpMatrix2.translate(-1.0f, -1.0f, 0.0f);
                    tmpMatrix2.scale(2.0f, 2.0f, 1.0f);
                    tmpMatrix2.translate(layout.x, layout.y, 0);
                    tmpMatrix2.scale(scaleX, scaleY, 1.0f);
                    tmpMatrix2.translate(-tmpBoundsOnModel.x, -tmpBoundsOnModel.y, 0.0f);

                    tmpMatrixForMask.setMatrix(tmpMatrix2);

                    //-------
                    tmpMatrix2.identity();
                    // The same mapping without the final -1..1 step, leaving the point in the
                    // texture's 0..1 range.
                    tmpMatrix2.translate(layout.x, layout.y, 0);
                    tmpMatrix2.scale(scaleX, scaleY, 1.0f);
                    tmpMatrix2.translate(-tmpBoundsOnModel.x, -tmpBoundsOnModel.y, 0.0f);
                    tmpMatrixForDraw.setMatrix(tmpMatrix2);
                    //--------


                    float[] matrix4x4ForMask = tmpMatrixForMask.getArray();
                    // Copies into the context's Matrix4x4 through its flat index, in the order
                    // getArray returns.
                    for (int j = 0; j < 16; j++) //cc.matrixForMaskに反映させる
                    {
                        cc.matrixForMask[j] = matrix4x4ForMask[j];
                    }

                    float[] matrix4x4ForDraw = tmpMatrixForDraw.getArray();
                    for (int j = 0; j < 16; j++)
                    {
                        cc.matrixForDraw[j] = matrix4x4ForDraw[j];
                    }

                    {
                        // Each mask draw data of the context is drawn with drawParamClip, after
                        // this context is set as its mask context.
                        int clipDrawCount = cc.clippingMaskDrawIndexList.Length;
                        for (int ctx_index = 0; ctx_index < clipDrawCount; ctx_index++)
                        {
                            int clipDrawIndex = cc.clippingMaskDrawIndexList[ctx_index];

                            IDrawData dd = mc.getDrawData(clipDrawIndex);
                            IDrawContext dc = mc.getDrawContext(clipDrawIndex);

                            drawParamClip.setClipBufPre_clipContextForMask(cc);
                            // mesh draw

                            dd.draw(drawParamClip, mc, dc);
                        }
                    }
                }

                // drawLast draws drawParamClip's batches while the mask texture is still active,
                // so the previous target is restored only after it; the mask context is then
                // cleared.
                drawParamClip.drawLast();

                RenderTexture.active = lastRT;
                drawParamClip.setClipBufPre_clipContextForMask(null);
            }
        }


        //クリッピングコンテキストの基本情報(変わらない)
        internal class ClipContext
        {
            ClippingManagerUnity owner;
            internal DrawDataID[] clipIDList;//クリッピングマスクとして使われているdrawDataの一覧

            /// <summary>
            /// Draw data indices for clipIDList, in the same order, looked up once at construction.
            /// </summary>
            internal int[] clippingMaskDrawIndexList;


            //クリッピングコンテキストの計算で再使用する情報
            internal bool isUsing; //このマスクコンテキストが実際に今回のmodel.updateTimeで描く必要があるかどうか

            /// <summary>
            /// The channel of the texture that holds this mask, 0 to CHANNEL_COUNT - 1, as set by
            /// setupLayoutBounds.
            /// </summary>
            internal int layoutChannelNo; //割り当てたチャンネルの番号
            /// <summary>
            /// The cell within the texture, in the 0..1 range on both axes.
            /// </summary>
            internal LDRectF layoutBounds; //割り当てた場所　

            internal LDRectF allClippedDrawRect; //モデル座標上の矩形、範囲内すべてのマスク対象物を含む

            //クリッピングコンテキストの描画で使用した情報
            internal Matrix4x4 matrixForMask; //計算した行列
            internal Matrix4x4 matrixForDraw; //計算した行列

            //クリッピングされるdrawの情報
            internal List<ClippedDrawContext> clippedDrawContextList = new List<ClippedDrawContext>();//このマスクを使って、実際にマスクを描かれるdrawDataの一覧



            /// <summary>
            /// Keeps the clips array itself; findSameClip compares later ID lists against it.
            /// </summary>
            public ClipContext(ClippingManagerUnity owner, ModelContext mc, DrawDataID[] clips)
            {
                this.owner = owner;
                clipIDList = clips;



                clippingMaskDrawIndexList = new int[clips.Length];
                for (int ctx_index = 0; ctx_index < clips.Length; ctx_index++)
                {
                    clippingMaskDrawIndexList[ctx_index] = (mc.getDrawDataIndex(clips[ctx_index]));
                }


            }



            public void addClippedDrawData(DrawDataID id, int drawDataIndex)
            {
                ClippedDrawContext cddc = new ClippedDrawContext(id, drawDataIndex);
                clippedDrawContextList.Add(cddc);
            }

            public ClippingManagerUnity getClippingManager()
            {
                return owner;
            }
        }


        /// <summary>
        /// Identifies one clipped draw; calcClippedDrawTotalBounds reads only its drawDataIndex.
        /// </summary>
        internal class ClippedDrawContext
        {

            public DrawDataID drawDataID; //マスク用の描画に使う情報
            public int drawDataIndex; //マスク用の描画に使う情報
            public LDRectF rect;

            internal ClippedDrawContext(DrawDataID id, int drawDataIndex)
            {
                drawDataID = id;
                this.drawDataIndex = drawDataIndex;
            }


        }
        //--------------------------------------------------








        static void calcClippedDrawTotalBounds(ModelContext mc, ClipContext cc)
        {
            // Starts from an empty box, so that the first real point lowers the minimums and
            // raises the maximums.
            float clippedDrawTotalMinX = float.MaxValue;
            float clippedDrawTotalMinY = float.MaxValue;
            float clippedDrawTotalMaxX = float.MinValue;
            float clippedDrawTotalMaxY = float.MinValue;

            int clippedDrawCount = cc.clippedDrawContextList.Count;
            for (int cdi = 0; cdi < clippedDrawCount; cdi++)
            {
                int drawDataIndex = cc.clippedDrawContextList[cdi].drawDataIndex;
                // Each clipped draw's context is read as a texture draw context, and draws not
                // available this frame are skipped.
                var drawContext = mc.getDrawContext(drawDataIndex) as DDTexture.DDTextureContext;


                if (!drawContext.isAvailable()) continue;

                // Points are stored as interleaved x, y pairs, so the loop steps by two.
                float[] verts = drawContext.getTransformedPoints();
                int numVertex = verts.Length;

                float subMinX = float.MaxValue;
                float subMinY = float.MaxValue;
                float subMaxX = float.MinValue;
                float subMaxY = float.MinValue;

                for (int i = 0; i < numVertex; i += 2)
                {
                    float x = verts[i];
                    float y = verts[i + 1];
                    if (x < subMinX) subMinX = x;
                    if (x > subMaxX) subMaxX = x;
                    if (y < subMinY) subMinY = y;
                    if (y > subMaxY) subMaxY = y;
                }

                if (subMinX == float.MaxValue) continue; //値がもらえない場合はスルーする


                if (subMinX < clippedDrawTotalMinX) clippedDrawTotalMinX = subMinX;
                if (subMinY < clippedDrawTotalMinY) clippedDrawTotalMinY = subMinY;
                if (subMaxX > clippedDrawTotalMaxX) clippedDrawTotalMaxX = subMaxX;
                if (subMaxY > clippedDrawTotalMaxY) clippedDrawTotalMaxY = subMaxY;
            }

            // When no clipped draw gave a point, the context is unused this frame and its
            // rectangle is zeroed.
            if (clippedDrawTotalMinX == float.MaxValue)
            {
                cc.allClippedDrawRect.setRect(0, 0, 0, 0);
                cc.isUsing = false;
                return;
            }
            // Otherwise the rectangle is the union of all boxes. For example, boxes (0,0)-(10,5)
            // and (8,-2)-(20,4) give x 0, y -2, width 20, height 7.
            cc.isUsing = true;
            float allClippedWidth = (clippedDrawTotalMaxX - clippedDrawTotalMinX);
            float allClippedHeight = (clippedDrawTotalMaxY - clippedDrawTotalMinY);
            {
                cc.allClippedDrawRect.setRect(clippedDrawTotalMinX, clippedDrawTotalMinY, allClippedWidth, allClippedHeight);
            }
        }

        //////////////////////////////////////////////////
        //マスクの配置
        ///////////
        void setupLayoutBounds(int usingClipCount)
        {

            // 1チャンネルあたりのマスク数
            int maskPerChannel = usingClipCount / CHANNEL_COUNT;
            // Contexts are spread over the four channels, with the first remainder channels taking
            // one extra. Example: 6 in use gives 1 per channel plus 2 over, so channels 0 and 1
            // take two each, in left and right halves, and channels 2 and 3 take one each, filling
            // the whole texture.
            int amariMaskCounts = usingClipCount % CHANNEL_COUNT; //余りマスク数
            int countPerSheetDiv; // 分割数


            // 配置したコンテキストの番号として使う。セルは使用中のコンテキストにだけ割り当てる
            List<ClipContext> usingList = clipContextList.FindAll(c => c.isUsing);
            usingClipCount = 0;
            for (int cdi = 0; cdi < CHANNEL_COUNT; cdi++)
            {
                // このチャンネルに配置する数
                countPerSheetDiv = maskPerChannel + (cdi < amariMaskCounts ? 1 : 0);
                if (countPerSheetDiv != 0)
                {
                    if (countPerSheetDiv == 1)
                    {
                        // Contexts in use are assigned in list order, with usingClipCount reused as
                        // the running index.
                        ClipContext cc = usingList[usingClipCount++];
                        cc.layoutChannelNo = cdi;
                        cc.layoutBounds.setRect(0f, 0f, 1f, 1f);
                    }
                    else if (countPerSheetDiv == 2)
                    {
                        for (int loop = 0; loop < countPerSheetDiv; loop++)
                        {
                            int xpos = loop % 2;
                            ClipContext cc = usingList[usingClipCount++];
                            cc.layoutChannelNo = cdi;
                            cc.layoutBounds.setRect(xpos * 0.5f, 0f, 0.5f, 1f);
                        }
                    }
                    else if (countPerSheetDiv <= 4)
                    {
                        // 4分割
                        for (int loop = 0; loop < countPerSheetDiv; loop++)
                        {
                            // Up to four share a 2 by 2 grid filled row by row, so the third sits
                            // at x 0, y 0.5.
                            int xpos = loop % 2;
                            int ypos = loop / 2;
                            ClipContext cc = usingList[usingClipCount++];
                            cc.layoutChannelNo = cdi;
                            cc.layoutBounds.setRect(xpos * 0.5f, ypos * 0.5f, 0.5f, 0.5f);
                        }
                    }
                    else if (countPerSheetDiv <= 9)
                    {
                        // 9分割
                        for (int loop = 0; loop < countPerSheetDiv; loop++)
                        {
                            // Up to nine share a 3 by 3 grid; for example, the fifth (loop 4) sits
                            // at x 1/3, y 1/3.
                            int xpos = loop % 3;
                            int ypos = loop / 3;
                            ClipContext cc = usingList[usingClipCount++];
                            cc.layoutChannelNo = cdi;
                            cc.layoutBounds.setRect(xpos / 3f, ypos / 3f, 1.0f / 3, 1.0f / 3);
                        }
                    }
                    else
                    {
                        // More than nine in one channel, that is over 36 contexts in use, is
                        // reported here, and those contexts get no cell.
                        UtDebug.error("not supported mask count : " + countPerSheetDiv);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the color with 1 in the channel's component and 0 in the rest, so channel 3
        /// gives alpha; channelNo must be 0 to 3.
        /// </summary>
        internal static Color getChannelFlagAsColor(int channelNo)
        {
            return CHANNEL_COLORS[channelNo];
        }
        static Color[] CHANNEL_COLORS = { new Color(1.0f, 0.0f, 0.0f, 0.0f),	new Color(0.0f, 1.0f, 0.0f, 0.0f),	new Color(0.0f, 0.0f, 1.0f, 0.0f),	new Color(0.0f, 0.0f, 0.0f, 1.0f) };
        //-----------------------

    }

   
}
