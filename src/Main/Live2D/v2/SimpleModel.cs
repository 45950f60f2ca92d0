/*
 * Loads a Live2D model from the assigned moc, texture, pose and physics assets and poses it each
 * frame. UpdateModel loads on demand, places the model, and aims head, body and eyes at a target
 * that UpdateLookAt and EndLookAt set. It then advances the motion and expression queues, animates
 * breathing, and blinks only while both queues are idle. LateUpdate commits the parameters and
 * OnRenderObject draws. IsTouched and IsFlicked hit-test screen points and report the part as a
 * number on TouchReactionModel.instance.LayerParts.
 */
using UnityEngine;
using EventHandler = mg.Event.EventHandler;

namespace Main.Live2D.v2
{
    /// <summary>
    /// リッチ実装ではないシンプルLive2Dキャラクターの実装例.<br/>
    /// ICharacterEyesインターフェイスを実装しているため、キャラクターの眼が入力位置の方向を向く。
    /// </summary>
    [RequireComponent(typeof(Live2DCharacter))]
    [ExecuteInEditMode]
    public class SimpleModel : MonoBehaviour, ICharacterFeature, ICharacterEyes, ISetLive2DMotionStateMachine
    {
        public bool visibleFeature;
        public TextAsset mocFile;
        public TextAsset poseFile;
        public TextAsset physicsFile;
        public Texture2D[] textureFiles;

        /// <summary>
        /// Body motions; PlayMotion may queue a transition motion ahead of the requested one here.
        /// </summary>
        public Live2DMotionQueue motionQueue = new Live2DMotionQueue(true);
        /// <summary>
        /// Expression queue; PlayMotion plays the expression here on every path, with or without a
        /// state machine.
        /// </summary>
        public Live2DMotionQueue faceQueue = new Live2DMotionQueue(false);

        public live2d.Live2DModelUnity live2DModel;
        live2d.framework.L2DPose pose;
        live2d.framework.L2DPhysics physics;
        /// <summary>
        /// Built once by load from the canvas width; UpdateModel composes it with the object's
        /// transform every frame.
        /// </summary>
        Matrix4x4 live2DCanvasPos;

        /// <summary>
        /// Look-at target in the -1..1 range on each axis; it stays at 0,0 until UpdateLookAt is
        /// called.
        /// </summary>
        private live2d.framework.L2DTargetPoint eyeTargetPoint = new live2d.framework.L2DTargetPoint();
        private live2d.framework.L2DEyeBlink eyeBlink = new live2d.framework.L2DEyeBlink("ParamEyeLOpen", "ParamEyeROpen");

        /// <summary>
        /// True when the previous UpdateModel frame still had a motion or expression running; used
        /// to detect the first idle frame.
        /// </summary>
        protected bool _isPlaying;
        protected bool _lookAt;
        protected Live2DMotionStateMachine _motionStateMachine;
        /// <summary>
        /// Scratch list reused by IsTouched; it is cleared at the end of each call, so hits never
        /// carry over to the next touch.
        /// </summary>
        protected System.Collections.Generic.List<int> _hitAreaList = new System.Collections.Generic.List<int>();

        public Live2DMotionStateMachine motionStateMachine
        {
            get { return _motionStateMachine; }
        }

        public bool IsTouched(Vector3 screenPoint)
        {
            // The screen point is converted to model coordinates once, so every part test below
            // uses the same point.
            Vector2 point = fentedor.Util.Live2DUtil.TouchToModelPosition(live2DModel, this.transform, screenPoint);

            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_HEAD", point))
            {
                _hitAreaList.Add(1);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_FACE", point))
            {
                _hitAreaList.Add(2);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_SHOLDER", point))
            {
                _hitAreaList.Add(8);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_ARM", point))
            {
                _hitAreaList.Add(7);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_BREAST", point))
            {
                _hitAreaList.Add(3);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_BELLY", point))
            {
                _hitAreaList.Add(4);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_LOWERABDOMEN", point))
            {
                _hitAreaList.Add(6);
            }
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_LEG", point))
            {
                _hitAreaList.Add(5);
            }

            // The largest id among the hit parts wins: a point inside both PARTS_HEAD and
            // PARTS_FACE collects 1 and 2, so LayerParts becomes 2. With no hit, high stays 0 and
            // LayerParts is reset to 0.
            int high = 0;
            foreach (int val in _hitAreaList)
            {
                if (high < val)
                {
                    high = val;
                }
            }

            TouchReactionModel.instance.LayerParts = high;

            // The count is read before Clear; reading it afterwards would make every call return
            // false.
            int count = _hitAreaList.Count;

            _hitAreaList.Clear();

            return count > 0 ? true : false;
        }

        public bool IsFlicked(Vector3 screenPoint)
        {
            Vector2 point = fentedor.Util.Live2DUtil.TouchToModelPosition(live2DModel, this.transform, screenPoint);

            // Only the head flick area is tested; a miss returns false and leaves LayerParts
            // unchanged.
            if (fentedor.Util.Live2DUtil.IsModelTouched(live2DModel, "PARTS_HEAD_FLICK", point))
            {
                TouchReactionModel.instance.LayerParts = 9;

                Debug.Log("[LOG]Flick : PARTS_HEAD_FLICK");

                return true;
            }

            return false;
        }

        public void UpdateLookAt(Vector2 screenPoint)
        {
            // Maps pixels to -1..1 on each axis: on a 1080-wide screen, x = 540 gives 0 and x =
            // 1080 gives 1.
            eyeTargetPoint.Set(screenPoint.x / Screen.width * 2.0f - 1.0f, screenPoint.y / Screen.height * 2.0f - 1.0f);
        }

        public void EndLookAt()
        {
            eyeTargetPoint.Set(0, 0);
        }

        public void SetVisibleFeature(bool visible)
        {
            // The flag is kept even before the model exists; load calls this again, so the opacity
            // is applied once the model is created.
            visibleFeature = visible;

            if (live2DModel != null)
            {
                live2DModel.setPartsOpacity("PARTS_01_CAT_001", visibleFeature ? 1 : 0);
            }
        }

        public void SetMotionStateMachine(Live2DMotionStateMachine stateMachine)
        {
            _motionStateMachine = stateMachine;
        }

        public void PlayMotion(int motionId, int expressionId)
        {
            // Without a state machine, or when the motion already belongs to the current state,
            // motion and expression play directly with no transition.
            if (_motionStateMachine == null || _motionStateMachine.InCurrentState(motionId))
            {
                motionQueue.Play(motionId);
                faceQueue.Play(expressionId);

                return;
            }

            // A positive id is a transition motion for the state change; it is queued ahead of the
            // requested motion so both play in order.
            int stateMotionId = _motionStateMachine.ChangeState(motionId);

            if (stateMotionId > 0)
            {
                motionQueue.Play(new int[]{
                    stateMotionId, motionId
                });
            }
            else
            {
                motionQueue.Play(motionId);
            }

            faceQueue.Play(expressionId);
        }

        public void UpdateModel()
        {
            if (live2DModel == null)
            {
                // Loads on first use, so UpdateModel works even if Start has not run yet.
                load();
            }

            live2DModel.setMatrix(transform.localToWorldMatrix * live2DCanvasPos);

            // Outside play mode the model only gets its matrix and an update; no look-at, motion,
            // breathing or blinking is applied.
            if (!Application.isPlaying)
            {
                live2DModel.update();

                return;
            }

            eyeTargetPoint.update();

            // A target at the edge of the range turns the head by up to 30 and the body by up to
            // 10, while the eyeballs take the raw value.
            live2DModel.setParamFloat("ParamAngleX", eyeTargetPoint.getX() * 30);
            live2DModel.setParamFloat("ParamAngleY", eyeTargetPoint.getY() * 30);
            live2DModel.setParamFloat("ParamBodyAngleX", eyeTargetPoint.getX() * 10);

            float x = eyeTargetPoint.getX();
            float y = eyeTargetPoint.getY();

            live2DModel.setParamFloat("ParamEyeBallX", x);
            live2DModel.setParamFloat("ParamEyeBallY", y);

            // Both finished flags are read before the queues update, so the blink choice below
            // uses this frame's starting state.
            bool motionFinished = motionQueue.IsFinished();
            bool faceFinished = faceQueue.IsFinished();

            if (!motionFinished)
            {
                motionQueue.Update(live2DModel);
            }

            if (!faceFinished)
            {
                faceQueue.Update(live2DModel);
            }

            // Breath is a sine with a 3-second period scaled into 0..1: it is 0.5 at 0 s and
            // reaches 1.0 at 0.75 s.
            double timeSec = live2d.UtSystem.getUserTimeMSec() / 1000.0;
            double t = timeSec * 2.0 * System.Math.PI;

            live2DModel.setParamFloat("ParamBreath", (float)(0.5 + 0.5 * System.Math.Sin(t / 3)));

            // Blinking runs only while both queues are idle, so it does not override eye values
            // set by motions. On the first idle frame after playing, UpdateMaxEyeParam runs before
            // the regular blink update.
            if (motionFinished && faceFinished)
            {
                if (_isPlaying)
                {
                    eyeBlink.UpdateMaxEyeParam(live2DModel);
                }

                eyeBlink.updateParam(live2DModel);

                _isPlaying = false;
            }
            else
            {
                _isPlaying = true;
            }

            // Pose and physics run last, so they act on the values that motions and look-at set
            // above.
            if (pose != null)
            {
                pose.updateParam(live2DModel);
            }
            if (physics != null)
            {
                physics.updateParam(live2DModel);
            }
        }

        void Start()
        {
            live2d.Live2D.init();
            load();
        }

        void load()
        {
            // Repeated calls keep the existing model, so UpdateModel, Start and OnRenderObject can
            // all call this.
            if (live2DModel != null)
            {
                return;
            }

            live2DModel = live2d.Live2DModelUnity.loadModel(mocFile.bytes);

            // Texture slot i gets textureFiles[i], so the array order must match the model's
            // texture indices.
            for (int i = 0; i < textureFiles.Length; i++)
            {
                live2DModel.setTexture(i, textureFiles[i]);
            }

            float Canvas_Width = live2DModel.getCanvasWidth();

            // The canvas width is used for both axes, with y = 0 at the top: a 1280-wide canvas
            // maps 0..1280 horizontally and vertically.
            live2DCanvasPos = Matrix4x4.Ortho(0, Canvas_Width, Canvas_Width, 0, -50, 50);

            // Pose and physics files are optional; when absent the fields stay null and
            // UpdateModel skips them.
            if (poseFile != null)
            {
                pose = live2d.framework.L2DPose.load(poseFile.bytes);
            }
            if (physicsFile != null)
            {
                physics = live2d.framework.L2DPhysics.load(physicsFile.bytes);
            }

            motionQueue.Start();
            faceQueue.Start();

            SetVisibleFeature(visibleFeature);
        }

        /// <summary>
        /// Applies the parameters set since the last frame; in play mode UpdateModel itself does
        /// not call update.
        /// </summary>
        void LateUpdate()
        {
            if (live2DModel != null)
            {
                live2DModel.update();
            }
        }

        void OnRenderObject()
        {
            if (live2DModel == null)
            {
                load();
            }

            // Draws here only in the immediate mesh render mode; other render modes are not drawn
            // from this callback.
            if (live2DModel.getRenderMode() == live2d.Live2D.L2D_RENDER_DRAW_MESH_NOW)
            {
                live2DModel.draw();
            }
        }

        void OnDestroy()
        {

        }
    }
}
