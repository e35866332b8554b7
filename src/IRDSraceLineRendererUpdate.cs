/*
 * Tints one race-line segment by how the current car's speed compares with the speed recommended
 * at this segment's waypoint. Every arrgleam seconds, while time runs and racing is allowed,
 * segments up to 100 waypoints ahead of the car are recoloured; every frame, segments just behind
 * it return to white.
 */
using UnityEngine;

public class IRDSraceLineRendererUpdate : MonoBehaviour
{



    float recommendedSpeed;
    Color fader = Color.clear;
    public int waypointIndex;
    /// <summary>
    /// Seconds between recolour passes; 0.2 gives five per second.
    /// </summary>
    public float arrgleam = 0.2f;
    Renderer segmentRenderer;
    float timerStart;
    float EllapsedTime;



    void Start()
    {

        segmentRenderer = renderer;
        timerStart = TimerStart(); //timer


    }

    void Update()
    {


        EllapsedTime = getEllapsedTime(timerStart); //call the private function and retrieve ellapsed time


        if (EllapsedTime > arrgleam)
        {

            timerStart = TimerStart(); //restart timer


            if ((Time.timeScale != 0) && IRDSStatistics.getCanRace)
            {

                if ((IRDSStatistics.currentCar != null) && waypointIndex > IRDSStatistics.currentCar.GetCurrentWaypointS() && waypointIndex < IRDSStatistics.currentCar.GetCurrentWaypointS() + 100)
                {

                    recommendedSpeed = IRDSStatistics.currentCar.GetMaxSpeedEspec(waypointIndex);


                    fader = Color.white; //red green blue alpha  



                    // Green and blue fall as speed nears the recommended value: recommended 30 at
                    // speed 29 gives 0.5 (pink), speed 30 or more gives 0 (red), a margin of 2 or
                    // more gives white.
                    fader.g = Mathf.Clamp01((recommendedSpeed - IRDSStatistics.currentCar.GetCarInputs().GetCarSpeed()) / 2);
                    fader.b = Mathf.Clamp01((recommendedSpeed - IRDSStatistics.currentCar.GetCarInputs().GetCarSpeed()) / 2);




                    segmentRenderer.material.SetColor("_Color", fader);
                    segmentRenderer.material.SetColor("_Emission", fader);


                }



            }


        }


        //fading as car moves forward
        if ((IRDSStatistics.currentCar != null) &&  IRDSStatistics.getCanRace && waypointIndex < IRDSStatistics.currentCar.GetCurrentWaypointS() && waypointIndex > IRDSStatistics.currentCar.GetCurrentWaypointS() - 2)
        {




            // Reached only for indices strictly between two behind and the car's current waypoint,
            // clearing the tint once passed.
            fader = Color.white;


            segmentRenderer.material.SetColor("_Color", fader);
            segmentRenderer.material.SetColor("_Emission", fader);

        }


    }



    /// <summary>
    /// Time.time is scaled game time, so the interval stops advancing while the game is paused.
    /// </summary>
    private float getEllapsedTime(float startTime) //obtain ellapsed time..
    {

        return Time.time - startTime;

    }

    private float TimerStart() //init timer
    {

        return Time.time;

    }
}
