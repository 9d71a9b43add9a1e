using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Projectiles
{
    ///<summary>Describe movimento balistico.</summary>
    ///<remarks>
    ///  Parametro do BallisticMovement:
    ///
    ///  *T: tempo adimensional (0 a 1) que descreve o progresso total do movimento.
    ///
    ///  *t0, t1: tempo adimensional inicial e final que descrve em que ponto no
    ///      movimento esta o inicio e final do movimento.
    ///
    ///  *origem, destino : pontos de origem e destino do projetil.
    ///
    ///  *g: aceleracao da  gravidade (usado no calculo da parabola).
    ///
    ///  *lastPositon: ultima posicao do movimento. (util para calcular angulo)
    ///
    ///  *position, speed: posicao e velocidade atual do projetil.
    ///</remarks>
    public class BallisticMovement
    {
        public static readonly float BULLET_PARABOLA_DEFAULT_T1 = 0.13f;
        public static readonly float BULLET_PARABOLA_DEFAULT_G = -9.0f;

        private Vector3 origin;
        public Vector3 destination;
        public Vector3 position;
        public Vector3 lastPosition;
        public Vector3 speed;

        public float t0;
        public float t1 = BULLET_PARABOLA_DEFAULT_T1;

        public float g = BULLET_PARABOLA_DEFAULT_G;

        private float t;

        /// <summary>Tempo adimensional (0 a 1) que descreve o progresso total
        /// do movimento.</summary>
        public float T
        {
            // T is normalised by (t1 - t0), not offset by t0. It reaches 1 at t1 only when t0 is
            // 0.
            get { return t / (t1 - t0); }
        }


        ///<summary>Inicializa e comeca o movimento.</summary>
        public virtual void Fire(Vector3 origin, Vector3 destination)
        {
            // Inicializa as variaveis do movimento.
            this.origin = origin;
            this.destination = destination;

            // Pequena correcao caso esteja disparando "pertinho de si mesmo"
            if (t1 == t0) {
                // This avoids dividing by zero in the speed terms when the start and end times are
                // equal.
                t1 = t0 + 0.01f;
            }

            // Calculo da velocidade:
            speed.x = (destination.x - origin.x) / (t1 - t0);
            speed.y = (destination.y - origin.y) / (t1 - t0);
            // Vertical speed is solved so that z lands on destination.z at t = t1. Gravity pulls
            // the arc down, so the starting speed must carry the extra g*t1²/2. With the defaults
            // and a flat shot, that is 9*0.0169/2/0.13 ≈ 0.585.
            speed.z = (destination.z - origin.z - g*t1*t1*0.5f) / t1;

            // Inicialmente esta tudo zerado
            t = t0;
            position = origin;
            // This backdates the position by 0.1 so that CalculateDirection has a valid heading on
            // the first frame. Because t is still t0, z is unchanged and only x and y step back.
            lastPosition = CalculateNextPosition (-0.1f);
        }

        ///<summary>Atualiza o movimento.</summary>
        public bool Update(float dt)
        {
            t += dt;
            bool finished = t >= t1;
            if (finished) {
                // Any overshoot past t1 is clipped so that x and y stop exactly at the destination
                // on the last step.
                dt -= (t - t1);
                t = t1;
            }
            Vector3 nextPosition = CalculateNextPosition(dt);
            lastPosition = position;
            position = nextPosition;
            return finished;
        }


        ///<summary>Calcula a proxima posicao do projetil.</summary>
        ///<param name="dt">Tempo para avançar</param>
        private Vector3 CalculateNextPosition(float dt)
        {
            Vector3 newPosition = position;

            // Equacoes do movimento em duas dimensoes (lembrando que Z é "vertical")

            newPosition.x += dt * speed.x;
            newPosition.y += dt * speed.y;
            // Z is evaluated in closed form from the absolute time, while x and y are integrated.
            // Z therefore does not drift with frame size.
            newPosition.z = origin.z + t*speed.z + g*t*t*0.5f;

            return newPosition;
        }



        ///<summary>Calcula um vetor que representa a direção do projetil (com base
        ///na posição atual e na última);</summary>
        public Vector3 CalculateDirection()
        {
            // Height is folded into screen y, so the direction matches the visual arc on the 2D
            // projection rather than the ground path.
            Vector3 vLast = new Vector3(lastPosition.x, lastPosition.y + lastPosition.z, 0);
            return (new Vector3(position.x, position.y + position.z, 0) - vLast).normalized;
        }

    }
}
