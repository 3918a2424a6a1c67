using Microsoft.Xna.Framework;
using JigLibX.Physics;

namespace PenaltyShootout
{
    /// <summary>
    /// Controller kicking a body: force0 is the change of speed a kick gives, applied to the body as the force that
    /// makes it over one step, then spent.
    /// </summary>
    public class BallController : Controller
    {
        public Vector3 force0 = Vector3.Zero;

        private Body body;

        public void Initialize(Body body)
        {
            this.body = body;
        }

        public override void UpdateController(float dt)
        {
            if (force0 != Vector3.Zero && dt > 0)
            {
                body.AddWorldForce(force0 * body.Mass / dt);
                force0 = Vector3.Zero;
            }
        }
    }
}
