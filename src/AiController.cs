using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AiController : MonoBehaviour {
    private string[] countries;     //identities of countries
    private int[,] G;               //graph
    private int numberOfCountries;  //it equals to number of children of Chunks in hierarchy
    static public bool[,] isAttacking;      //is connect with the info in LandController.cs
    bool[] isNotReady;              //this country needs to wait a little bit before implementing its mission

    public float DIFFICULTY = 0.5f; //increment this variable to make the game more challenging

    public int minTIme = 4;         //random time is in between this numbers
    public int maxTime = 10;

    //this array must have 3 values between 0-100
    public int[] upgradePriority = { 33, 34, 33 }; //local upgrade - decide which upgradation is more likely to happen

    // Use this for initialization
    void Start () {

        //getting country mane ids
        countries = GameInfo.chunks;
        // The last entry of GameInfo.chunks is not a country, so every loop below runs over
        // chunks.Length - 1 indices; for 9 chunks that is 8 countries, indices 0 to 7.
        numberOfCountries = getCountryNumber();

        // Stores each land's index on its LandObject so other scripts can address the same row and
        // column of isAttacking.
        for (int c = 0; c < numberOfCountries; c++)
            GameObject.Find(countries[c]).GetComponent<LandObject>().countryIndex = c;

        G = new int[numberOfCountries, numberOfCountries];
        isAttacking = new bool[numberOfCountries, numberOfCountries];
        isNotReady = new bool[numberOfCountries];

        //initilize graph G: 1- two countries are neibors 0- they are not
        {
            Dictionary<string, int> dic;
            for (int i = 0; i < numberOfCountries; i++)
            {
                // Every country must appear as a key in each relations dictionary, otherwise the
                // lookup below throws KeyNotFoundException.
                GameInfo.GetRelations(countries[i], out dic);
                for (int j = 0; j < numberOfCountries; j++)
                    if (dic[countries[j]] == 1) G[i, j] = 1;
            }

        }
    }
    //because function doesn't support coroutine or yield or...
    IEnumerator PlayWithDifferentTimes(int n, bool isEasy)
    {
        // The int overload of Random.Range excludes the maximum, so with 4 and 10 the delay is a
        // whole number from 4 to 9 seconds.
        yield return new WaitForSeconds(Random.Range(minTIme, maxTime));
        if (isEasy) playAgainsEasy(n);
        else playAgainsProffesional(n);
        // Clearing the flag only after the move lets Update schedule this country again; until
        // then it starts no second coroutine for it.
        isNotReady[n] = false;
        yield return null;
    }
    // Update is called once per frame
    void Update()
    {
        // Stopping every coroutine leaves isNotReady set to true with nothing to clear it, so both
        // arrays are rebuilt here so play resumes cleanly after a pause or the tutorial.
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            StopAllCoroutines();
            isAttacking = new bool[numberOfCountries, numberOfCountries];
            isNotReady = new bool[numberOfCountries];
            return;
        }

        for (int i = 0; i < numberOfCountries; i++)
        {
            if (!isNotReady[i])
            {
                float rand = Random.value;

                // Random.value lies in 0 to 1, so DIFFICULTY is the chance of the professional
                // strategy; with 0.5 each strategy is picked half the time, at 0 always easy and
                // at 1 almost always professional.
                if (rand > DIFFICULTY) {
                    StartCoroutine(PlayWithDifferentTimes(i, true));

                } else {
                    StartCoroutine(PlayWithDifferentTimes(i, false));
                }
                // Set in the same frame as the start so the next frame does not start a duplicate
                // coroutine for this country.
                isNotReady[i] = true ;
            }
        }
    }


    private void playAgainsEasy(int i)
    {
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }
        GameObject country = GameObject.Find(countries[i]);

        //if the counry is neutral, the function aborts
        if (!isEnemy(country)) return;

        //if country does not have any soldier, the function aborts
        if (country.GetComponent<LandObject>().soldierCount < 1) return;

        // The loop below runs until it hits a neighbour, so a country with no 1 in its row of G
        // would spin forever and freeze the frame.
        int target = Random.Range(0, numberOfCountries);

        //random country selected is not a neighbor - we need to have 
        while ( G[i, target] != 1 )
        {
            target = Random.Range(0, numberOfCountries);
        }
        //random country selected is already under attack - we need new soldiers to form there
        if (isAttacking[i, target]) return;
        //we can't attack our selves
        if (i == target) return;

        // we're sending random amount of soldiers
        GameObject targetCountry = GameObject.Find(countries[target]);
        // The exclusive upper bound needs the + 1 so the whole garrison can be sent; with 5
        // soldiers the count is 1 to 5.
        int randomSoldierCount = Random.Range(1, country.GetComponent<LandObject>().soldierCount+1);
        GameObject.Find("Main Camera").GetComponent<GameLogic>().CheckForAction(country, country.GetComponent<LandObject>(),targetCountry, targetCountry.GetComponent<LandObject>(), true, randomSoldierCount);
        // Marks this pair busy so neither strategy targets it again until the pair is cleared.
        isAttacking[i, target] = true;

        //upgrading the country randomly
        UpgradeLand(country);

        return;
    }

    void UpgradeLand(GameObject myLand)
    {
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }
        // A value of 0 to 99 is compared with the cumulative thresholds, so each roll picks one of
        // the three upgrades by its priority.
        int rand = Random.Range(0,100);

        if ( rand < upgradePriority[0] && myLand.GetComponent<LandObject>().upgradeManager.CanUpgradeCapacity() )
            myLand.GetComponent<LandObject>().upgradeManager.UpgradeCapacity();

        if (rand >= upgradePriority[0] && rand < upgradePriority[0] + upgradePriority[1] && myLand.GetComponent<LandObject>().upgradeManager.CanUpgradeSoldierSpeed() )
            myLand.GetComponent<LandObject>().upgradeManager.UpgradeSoldierSpeed();

        if (rand >= upgradePriority[0] + upgradePriority[1] && myLand.GetComponent<LandObject>().upgradeManager.CanUpgradeGoldSpeed())
            myLand.GetComponent<LandObject>().upgradeManager.UpgradeGoldSpeed();
    }

    private void playAgainsProffesional(int i)
    {
        //proffesional mode
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }
        GameObject country = GameObject.Find(countries[i]);

        //if the counry is neutral, the function aborts
        if (!isEnemy(country)) return;

        //counting the different neighboring countries
        int numberOfNeighbors = 0, numberOfEnemies = 0, numberOfNeutrals = 0;

        for (int j = 0; j < numberOfCountries; j++)
        {
            // The diagonal of G is skipped so a land is not counted as its own neighbour.
            if (i == j) continue;

            //if j is neighbour of i, we look into the state of j
            if (G[i, j] == 1)
            {
                numberOfNeighbors++;
                GameObject neighborCountry = GameObject.Find(countries[j]);
                if ( neighborCountry.GetComponent<LandObject>().landState == LandState.neutral )
                    numberOfNeutrals++;
                else if (neighborCountry.GetComponent<LandObject>().landState != country.GetComponent<LandObject>().landState)
                    numberOfEnemies++;
            }
        }
        //it means that country has no enemy-neighboring state alive
        if (numberOfNeutrals == numberOfNeighbors)
        {
            whenAllNeigbhoursAreNeutrals(country, i);

        } else if (numberOfEnemies == 0 && numberOfNeutrals == 0)      //it means that country has no enemy and neutral neighboring state to kill - only friends
        {
            whenAllNeigbhoursAreAlliance(country, i);

        } else if (numberOfEnemies == 0)    //it means that there is not any enemy neighboring country alive - we need to find the closest one that country - and attack with number of our soldiers
        {
            whenAllNeigbhoursAreNeitralsAndAliliance(country, i);

        } else      // at this situation, AI-controlled country has at least one enemy-neighboring state alive so it attack to weakest one
        {

            whenThereIsAtLeastOneEnemy(country, i);
        }

        // Upgrades run after any attack so a failed or skipped attack still spends resources on
        // growth.
        UpgradeLand(country);

        return;
    }


    //BFS tree
    void getMinimalDistanceAndRoads(int i, int[] distance, int[] road)
    {
        // Breadth-first search from i over G: distance holds hop counts and road the previous land
        // on a shortest path, with -1 at the root.
        distance[i] = 0;
        bool[] visited = new bool[numberOfCountries];
        Queue<int> q = new Queue<int>();
        q.Enqueue(i);
        visited[i] = true;
        road[i] = -1;

        // Lands never reached keep distance 0 from the new array, so callers cannot tell them from
        // direct neighbours by distance alone.
        while (q.Count != 0)
        {
            int current = q.Dequeue();
            for (int j = 0; j < numberOfCountries; j++)
            {
                if (G[current, j] == 1)
                {
                    if (!visited[j])
                    {
                        visited[j] = true;
                        q.Enqueue(j);
                        distance[j] = distance[current] + 1;
                        road[j] = current;
                    }
                }

            }

        }
    }



    //AI situation 1 - CPU country has no enemy or ally neigbor - all are neutrals
    void whenAllNeigbhoursAreNeutrals(GameObject myLand, int landNumb)
    {
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }
        // 1000 acts as infinity; a neighbour with 1000 or more soldiers is never chosen.
        int minSoldierCount = 1000;

        int j = -1;
        for (int candidate = 0; candidate < numberOfCountries; candidate++)
        {
            if (candidate == landNumb) continue;
            if (isAttacking[landNumb,candidate]) continue;
            if (G[landNumb,candidate] == 1)
            {
                GameObject neighborCountry = GameObject.Find(countries[candidate]);
                if (neighborCountry.GetComponent<LandObject>().soldierCount < minSoldierCount)
                {
                    minSoldierCount = neighborCountry.GetComponent<LandObject>().soldierCount;
                    j = candidate;
                }
            }
        }
        // If no target was found minSoldierCount stays 1000, so a country needs more than 1000
        // soldiers before j = -1 is reached.
        if (myLand.GetComponent<LandObject>().soldierCount > minSoldierCount)
        {
            GameObject targetCountry = GameObject.Find(countries[j]);
            // Sends one more than the defender holds; 7 defenders means 8 attackers, the least
            // that can outnumber them.
            GameObject.Find("Main Camera").GetComponent<GameLogic>().CheckForAction(myLand, myLand.GetComponent<LandObject>(),  targetCountry, targetCountry.GetComponent<LandObject>(), true, minSoldierCount + 1);
            isAttacking[landNumb,j] = true;
        }
    }



    //AI situation 2 - country has no enemy or neutral neighbor - means that all are allaince
    void whenAllNeigbhoursAreAlliance(GameObject myLand, int landNumb)
    {
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }

        // A country with no soldiers cannot move troops toward the front.
        if (myLand.GetComponent<LandObject>().soldierCount == 0) return;

        int searchFor = getRoadTowardMinDistEnemy(landNumb, myLand);
        if (searchFor < 0) return;

        GameObject targetCountry = GameObject.Find(countries[searchFor]);

        // Moves the whole garrison one step along the shortest path to the nearest enemy, through
        // allied land.
        GameObject.Find("Main Camera").GetComponent<GameLogic>().CheckForAction(myLand, myLand.GetComponent<LandObject>(), targetCountry, targetCountry.GetComponent<LandObject>(), true, myLand.GetComponent<LandObject>().soldierCount );
        isAttacking[landNumb, searchFor] = true;       
    }


    //it gets the road which is min dist toward enemy - returns road index else return -2
    int getRoadTowardMinDistEnemy(int landNumb, GameObject myLand)
    {
        int[] distance = new int[numberOfCountries];
        int[] road = new int[numberOfCountries];
        getMinimalDistanceAndRoads(landNumb, distance, road);
        //finding the minimal distaance tree that is belong to enemy
        int min = 1000; int j = -1;
        for (int counter = 0; counter < distance.Length ; counter++)
        {
            if (counter== landNumb) continue; //it means the country itself
            if (isAttacking[landNumb, counter]) continue; //it means country is under fight
            GameObject country = GameObject.Find(countries[counter]);
            if ( myLand.GetComponent<LandObject>().landState != country.GetComponent<LandObject>().landState
                && country.GetComponent<LandObject>().landState != LandState.neutral && distance[counter] < min)
            {
                min = distance[counter];
                j = counter;
            }
        }
        if (j == -1)  //it means the country has no enemy at all! - return -2;
            return -2;

        //doing a reversed tree search - where does road tend to
        int nextStep = road[j];
        int parent = road[j];
        while (parent != landNumb)
        {
            nextStep = parent;
            parent = road[parent];
        }
        return nextStep;
    }

    //AI situation 3 - country has no enemy neighbor - means that all are neutral or alliance - we need to find the closest one that country - and attack with number of our soldiers
    void whenAllNeigbhoursAreNeitralsAndAliliance(GameObject myLand, int landNumb)
    {
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }
        int minSoldierCount = 1000;

        int j = -1;
        for (int candidate = 0; candidate < numberOfCountries; candidate++)
        {
            if (candidate == landNumb) continue;
            if (isAttacking[landNumb,candidate]) continue;
            if (G[landNumb, candidate] == 1)
            {
                GameObject neighborCountry = GameObject.Find(countries[candidate]);
                //to avoid attacking toward my allaince, if only Landstate that is neutral is selected is ok
                if ( neighborCountry.GetComponent<LandObject>().landState == LandState.neutral &&
                    neighborCountry.GetComponent<LandObject>().soldierCount < minSoldierCount)
                {
                    minSoldierCount = neighborCountry.GetComponent<LandObject>().soldierCount;
                    j = candidate;
                }
            }
        }
        if (myLand.GetComponent<LandObject>().soldierCount > minSoldierCount)
        {
            GameObject targetCountry = GameObject.Find(countries[j]);
            GameObject.Find("Main Camera").GetComponent<GameLogic>().CheckForAction(myLand, myLand.GetComponent<LandObject>(), targetCountry, targetCountry.GetComponent<LandObject>(), true, minSoldierCount + 1);
            isAttacking[landNumb, j] = true;
        }
    }

    //AI situation 4 - CPU country has at least one state alive but not neutral - it will attack toward that country
    void whenThereIsAtLeastOneEnemy(GameObject myLand, int landNumb)
    {
        if (GameInfo.isGameOver || GameInfo.isPaused || GameInfo.tutorialInProgress != TutorialInProgress.completed)
        {
            return;
        }
        int minSoldierCount = 1000;

        int j = -1;
        for (int candidate=0; candidate < numberOfCountries; candidate++)     // finding the weakest eney
        {
            if (candidate == landNumb) continue;
            if ( isAttacking[landNumb, candidate]) continue;
            if (G[landNumb, candidate] == 1) {
                GameObject neighborCountry = GameObject.Find(countries[candidate]);
                //to avoid attacking toward my allaince or neutrals, only enemy lands are selected
                if (neighborCountry.GetComponent<LandObject>().landState != LandState.neutral &&
                    neighborCountry.GetComponent<LandObject>().landState != myLand.GetComponent<LandObject>().landState && 
                    neighborCountry.GetComponent<LandObject>().soldierCount < minSoldierCount)
                {
                    minSoldierCount = neighborCountry.GetComponent<LandObject>().soldierCount;
                    j = candidate;
                }
            }
        }
        if (myLand.GetComponent<LandObject>().soldierCount > minSoldierCount)
        {
            GameObject targetCountry = GameObject.Find(countries[j]);
            GameObject.Find("Main Camera").GetComponent<GameLogic>().CheckForAction(myLand, myLand.GetComponent<LandObject>(), targetCountry, targetCountry.GetComponent<LandObject>(), true, minSoldierCount + 1);
            isAttacking[landNumb, j] = true;
        }
    }

    private bool isEnemy(GameObject country)
    {
        // Both AI factions pass this test; only neutral lands and the player's own are excluded.
        if (country.GetComponent<LandObject>().landState != LandState.neutral && 
            country.GetComponent<LandObject>().landState != LandState.player ) return true;
        return false;
    }

    private int getCountryNumber()
    {
        return countries.Length - 1; //because the last one is groundsTileMap which is not a country
    }
}
