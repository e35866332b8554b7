using UnityEngine;

public class IRDSraceLineRendererUpdate : MonoBehaviour
{



    float velocitat_final;
    Color fader = Color.clear;
    public int waypointIndex;
    public float arrgleam = 0.2f;
    Renderer ri;
    float MAtimestart;
    float EllapsedTime;



    void Start()
    {

        ri = renderer;
        MAtimestart = TimerStart(); //timer


    }

    void Update()
    {


        // Colour is recomputed at most once every arrgleam seconds rather than every frame.
        EllapsedTime = getEllapsedTime(MAtimestart); //call the private function and retrieve ellapsed time


        if (EllapsedTime > arrgleam)
        {

            MAtimestart = TimerStart(); //restart timer


            if ((Time.timeScale != 0) && IRDSStatistics.getCanRace)
            {

                // Only segments strictly ahead of the car and fewer than 100 waypoints ahead are
                // tinted.
                if ((IRDSStatistics.currentCar != null) && waypointIndex > IRDSStatistics.currentCar.GetCurrentWaypointS() && waypointIndex < IRDSStatistics.currentCar.GetCurrentWaypointS() + 100)
                {

                    velocitat_final = IRDSStatistics.currentCar.GetMaxSpeedEspec(waypointIndex);


                    fader = Color.white; //red green blue alpha  



                    fader.r = 1.0f;
                    // Green and blue fall as the car's speed nears and passes the recommended
                    // speed, so the line goes from white to red. Example: recommended 100, car 99
                    // gives 0.5; car 100 or faster gives full red.
                    fader.g = Mathf.Clamp01((velocitat_final - IRDSStatistics.currentCar.GetCarInputs().GetCarSpeed()) / 2); //fade the color if velocitat final resulting exceed 2km
                    fader.b = Mathf.Clamp01((velocitat_final - IRDSStatistics.currentCar.GetCarInputs().GetCarSpeed()) / 2);




                    ri.material.SetColor("_Color", fader);
                    ri.material.SetColor("_Emission", fader);


                }



            }


        }


        //fading as car moves forward
        if ((IRDSStatistics.currentCar != null) &&  IRDSStatistics.getCanRace && waypointIndex < IRDSStatistics.currentCar.GetCurrentWaypointS() && waypointIndex > IRDSStatistics.currentCar.GetCurrentWaypointS() - 2)
        {




            fader = Color.white;


            ri.material.SetColor("_Color", fader);
            ri.material.SetColor("_Emission", fader);

        }


    }



    private float getEllapsedTime(float startTime1) //obtain ellapsed time..
    {

        return Time.time - startTime1;

    }

    private float TimerStart() //init timer
    {

        return Time.time;

    }
}
