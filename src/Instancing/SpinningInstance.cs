using System;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Instancing
{
    class SpinningInstance
    {
	float size;
	float spiralSpeed;
	float spinSpeed;
	Vector3 spinAxis;
	Matrix transform;
	
	static Random random = new Random();
	
	
	/// <summary>
	/// Constructs a new SpinningInstance, setting up our
	/// per-instance spin and spiral parameters.
	/// </summary>
	public SpinningInstance()
	{
	    size = RandomNumberBetween(0.0f, 1.0f);
	    
	    spiralSpeed = RandomNumberBetween(-1.0f, 1.0f);
	    
	    spinSpeed = RandomNumberBetween(-2.0f, 2.0f);
	    
	    spinAxis.X = RandomNumberBetween(-1.0f, 1.0f);
	    spinAxis.Y = RandomNumberBetween(-1.0f, 1.0f);
	    spinAxis.Z = RandomNumberBetween(-1.0f, 1.0f);
	    
	    // A random axis can come out near zero length, and normalizing it would give NaN, so a
	    // fixed up axis stands in below this threshold.
	    if (spinAxis.LengthSquared() > 0.001f)
		spinAxis.Normalize();
	    else
		spinAxis = Vector3.Up;
	}
	
	
	/// <summary>
	/// Gets the current world transform of the spinning model.
	/// </summary>
	public Matrix Transform
	{
	    get { return transform; }
	}
	
	
	/// <summary>
	/// Updates the SpinningInstance.
	/// </summary>
	public void Update(GameTime gameTime)
	{
	    float time = (float)gameTime.TotalGameTime.TotalSeconds;
	    
	    Matrix scaleMatrix;
	    Matrix.CreateScale(size, out scaleMatrix);
	    
	    Matrix spinMatrix;
	    Matrix.CreateFromAxisAngle(ref spinAxis, spinSpeed * time, out spinMatrix);
	    
	    Matrix.Multiply(ref scaleMatrix, ref spinMatrix, out transform);
	    
	    
	    // Move in a corkscrew flyby path.
	    float radians = time * spiralSpeed;
	    
	    // The spiral radius swings between -4 and 4 at a quarter of the orbit rate, so the path
	    // widens and collapses through the origin.
	    float scale = (float)Math.Sin(radians / 4) * 4;
	    
	    // Writing M41 to M43 directly sets the translation row, replacing any offset from the
	    // scale and spin product.
	    transform.M41 = (float)Math.Cos(radians) * scale;
	    transform.M42 = (float)Math.Sin(radians) * scale;
	    transform.M43 = (float)Math.Sin(radians / 3) * 6;
	}
	
	
	/// <summary>
	/// Helper for picking a random number from a custom range.
	/// </summary>
	private static float RandomNumberBetween(float min, float max)
	{
	    // NextDouble is in [0, 1), so max itself is never returned.
	    return MathHelper.Lerp(min, max, (float)random.NextDouble());
	}
    }
}
