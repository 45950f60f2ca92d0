using System;
using System.Linq;
using System.Reflection;
using System.Text;
using live2d;
using Xunit;

namespace Tests
{
    /// <summary>The pure pieces of 001_live2d on the path the stand-in model runs.</summary>
    public class Live2DRuntimeTests
    {
        static void Near(float[] expected, float[] actual)
        {
            for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], actual[i], 3);
        }

        [Fact]
        public void AffineTransformMapsFactorizesAndInterpolates()
        {
            var a = new LDAffineTransform(2, 1, -1, 3, 5, 7);
            var dst = new float[4];
            a.transform(new float[] { 1, 2, -1, 0 }, dst, 2);
            Near(new float[] { 5, 14, 3, 6 }, dst);

            var factors = new float[6];
            new LDAffineTransform(0, 1, -1, 0, 4, 6).factorize(factors);
            Near(new[] { 1, 1, 0, (float)Math.PI / 2, 4, 6 }, factors);

            var half = new LDAffineTransform();
            half.interpolate(new LDAffineTransform(), new LDAffineTransform(0, 2, -2, 0, 4, 0), 0.5f, half);
            half.transform(new float[] { 1, 0 }, dst, 1);
            var r = 1.5f * (float)Math.Sqrt(0.5);
            Near(new[] { r + 2, r }, dst);
        }

        [Fact]
        public void BoxGridMapsInsideAndOutsideItsLatticeAlikeForAnAffineLattice()
        {
            const int col = 2, row = 3;
            var lattice = new float[(col + 1) * (row + 1) * 2];
            for (int j = 0; j <= row; j++)
                for (int i = 0; i <= col; i++)
                {
                    lattice[(i + j * (col + 1)) * 2] = 10f * i / col + 5;
                    lattice[(i + j * (col + 1)) * 2 + 1] = 20f * j / row - 3 + 2f * i / col;
                }
            var src = new float[] { 0.6f, 0.3f, 0.25f, 0.9f, -1f, 0.5f, 2f, -1f, 1.5f, 2.5f, -1.5f, 2f, 6f, -4f };
            var dst = new float[src.Length];
            BDBoxGrid.transformPoints_sdk2(src, dst, src.Length / 2, 0, 2, lattice, col, row);
            Near(Enumerable.Range(0, src.Length).Select(k => k % 2 == 0 ? 10 * src[k] + 5 : 20 * src[k] - 3 + 2 * src[k - 1]).ToArray(), dst);
        }

        [Fact]
        public void ClippingMasksAreLaidOutOverTheFourChannels()
        {
            var model = Live2DModelUnity.loadModel(Encoding.UTF8.GetBytes("canvas 100 100"));
            var manager = new ClippingManagerUnity();
            for (int i = 0; i < 6; i++)
                manager.clipContextList.Add(new ClippingManagerUnity.ClipContext(manager, model.getModelContext(), new DrawDataID[0]));
            typeof(ClippingManagerUnity).GetMethod("setupLayoutBounds", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, new object[] { 6 });

            var cells = manager.clipContextList.Select(c => (c.layoutChannelNo, c.layoutBounds.x, c.layoutBounds.width)).ToArray();
            Assert.Equal(new[] { (0, 0f, 0.5f), (0, 0.5f, 0.5f), (1, 0f, 0.5f), (1, 0.5f, 0.5f), (2, 0f, 1f), (3, 0f, 1f) }, cells);
            Assert.Equal(1f, ClippingManagerUnity.getChannelFlagAsColor(2).b);
        }

        [Fact]
        public void ColourConverterGivesItsDataMatrixAfterEachCacheClear()
        {
            var converter = new ColorConverterUnity();
            converter.data.setMatrix(Enumerable.Range(0, 16).Select(i => (float)i).ToArray());
            var m = converter.getConvertMatrix();
            Assert.Equal(6f, m[6]);
            Assert.Equal(6f, m.m21);

            converter.data.setMatrix(new float[16]);
            Assert.Equal(6f, converter.getConvertMatrix()[6]);
            converter.clearCache();
            Assert.Equal(0f, converter.getConvertMatrix()[6]);
        }
    }
}
