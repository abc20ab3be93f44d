using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton route finder over the Field grid. Both searches are best-first searches keyed on
/// doubled path cost plus a distance term.
/// </summary>
public class PathfindingManager : Singleton<PathfindingManager>
{
  public PathfindingManager() { }

  //After the AI decides on a goal destination this method calculates the shortest path to that destination and returns it
  public Path FindPath(Field start, Field destination, CreatureBase creature, bool debug = false)
  {
    Path path = null;

    // Holds fields that have been dequeued or rejected. Once a field is in here it is never queued
    // again from any later path.
    HashSet<Field> exploredFields = new HashSet<Field>();

    //Creating the priority queue for the pathfinding algorithm
    PriorityQueue<double, Path> pq = new PriorityQueue<double, Path>();

    //Adding the starting field to the queue
    pq.Enqueue(0, new Path(start));

    // The loop ends when every reachable field has been tried, and the method then falls through
    // to return null.
    while (!pq.IsEmpty)
    {
      //The algorithm has to explore one field that is the head of the path in our priority queue
      path = pq.Dequeue();

      //Add the head into explored fields set
      exploredFields.Add(path.Head);

      //Cycling through all the immediate neighbors of the field our algorithm is exploring at the moment
      foreach (Field neighbor in path.Head.Neighbors)
      {
        if (debug)
        {
          neighbor.renderer.enabled = true;
        }

        //Immobile or level creatues can have a restriction on where they can move based on where they are or where their destination is.
        //If the field a creature is standing on or its destination field refer back to the same object are the only two fields creatue should consider when moving.
        if (neighbor.RestrictFor != null)
        {
          // A restricted field passes only if its object stands on the start or the destination
          // field. An ActorCount of 1 rejects it even then. Marking it explored means no later
          // neighbor check looks at it again.
          if ((neighbor.RestrictFor.ParentField != start && neighbor.RestrictFor.ParentField != destination) 
              || neighbor.RestrictFor.ObjectLevelObject.Balance.ActorCount == 1)
          {
            exploredFields.Add(neighbor);
            continue;
          }
        }

        //If the field has already been explored move onto the next one.
        if (exploredFields.Contains(neighbor))
          continue;

        // The destination is tested before the water and blocking checks, so a water or blocked
        // destination can still be reached. The method returns as soon as the destination is seen
        // as a neighbor, not when it is dequeued.
        if (neighbor == destination)
        {
          //If the neighbor we are checking right now is our destination then our job here is done
          return path.AddStep(neighbor, Vector3.Distance(path.Head.transform.position, neighbor.transform.position));
        }

        //If the neighbor is not the destination then check to see if the field is of type Water and whether animal we assess can or cannot walk on that field type
        else if ((neighbor.IsWater) && (!creature.CanTravelOnWater))
        {
          //If the creature cannot travel on water don't bother with it
          exploredFields.Add(neighbor);
        }

        //If there is an object on this field or standing next to the field there is some blocking object then don't bother with this field either.
        else if (neighbor.isBlocking() || (GameWorld.Instance.PiersPresent && neighbor.isWaterBlocking(path.Head, creature)))
        {
          // Rejected fields go into the explored set so they are never enqueued.
          exploredFields.Add(neighbor);
        }

        //If the neighbor we are checking right now is not our destination the add that neighbor into our priority queue
        else
        {
          //Calculating total path cost for each step. 
          Path newPath = path.AddStep(neighbor, Vector3.Distance(path.Head.transform.position, neighbor.transform.position));

          //Calculating the heuristic for each step
          double heuristic = Vector3.Distance(neighbor.transform.position, destination.transform.position);

          //The priority is the doubled total cost of the path since the beginning plus the heuristic.
          //Paths with the lowest priority value are explored first.
          pq.Enqueue(newPath.TotalCost*2 + heuristic, newPath);
        }
      }
    }

    // Null means no route exists under the creature's water and blocking rules.
    return null;
  }


  /// <summary>
  /// Same search as FindPath, but without the water, blocking or debug checks. Only the RestrictFor
  /// rule limits the route, so markers can show routes that FindPath would refuse.
  /// </summary>
  public Path FindPathForIndicators(Field start, Field destination)
  {
    Path path = null;

    HashSet<Field> exploredFields = new HashSet<Field>();

    //Creating the priority queue for the pathfinding algorithm
    PriorityQueue<double, Path> pq = new PriorityQueue<double, Path>();

    //Adding the starting field to the queue
    pq.Enqueue(0, new Path(start));

    while (!pq.IsEmpty)
    {
      //The algorithm has to explore one field that is the head of the path in our priority queue
      path = pq.Dequeue();

      //Add the head into explored fields set
      exploredFields.Add(path.Head);

      //Cycling through all the immediate neighbors of the field our algorithm is exploring at the moment
      foreach (Field neighbor in path.Head.Neighbors)
      {
        //Immobile or level creatues can have a restriction on where they can move based on where they are or where their destination is.
        //If the field a creature is standing on or its destination field refer back to the same object are the only two fields creatue should consider when moving.
        if (neighbor.RestrictFor != null)
        {
          // Same restriction rule as in FindPath.
          if ((neighbor.RestrictFor.ParentField != start && neighbor.RestrictFor.ParentField != destination) 
              || neighbor.RestrictFor.ObjectLevelObject.Balance.ActorCount == 1)
          {
            exploredFields.Add(neighbor);
            continue;
          }
        }

        //If the field has already been explored move onto the next one.
        if (exploredFields.Contains(neighbor))
          continue;

        //If the neighbor we are checking right now is our destination then our job here is done
        if (neighbor == destination)
        {
          // The first path that touches the destination is returned as it is.
          return path.AddStep(neighbor, Vector3.Distance(path.Head.transform.position, neighbor.transform.position));
        }

        //If the neighbor we are checking right now is not our destination the add that neighbor into our priority queue
        else
        {
          //Calculating total path cost for each step. 
          Path newPath = path.AddStep(neighbor, Vector3.Distance(path.Head.transform.position, neighbor.transform.position));

          //Calculating the heuristic for each step
          double heuristic = Vector3.Distance(neighbor.transform.position, destination.transform.position);

          //The priority is the doubled total cost of the path since the beginning plus the heuristic.
          //Paths with the lowest priority value are explored first.
          pq.Enqueue(newPath.TotalCost*2 + heuristic, newPath);
        }
      }
    }

    // Null when the destination cannot be reached.
    return null;
  }

  //A class that stores a path determined by the pathfinding algorithm
  public class Path : IEnumerable<Field>
  {
    //Private constructor so devs can only create the empty path with only the start field to be stored in it.
    private Path(Field lastStep, Path previousSteps, float totalCost)
    {
      // Paths are immutable. AddStep builds a new node, so many queued paths can share one Tail.
      Head = lastStep;
      Tail = previousSteps;
      TotalCost = totalCost;
    }
    
    //Creates the path with only the start field in it.
    public Path(Field start) : this(start, null, 0)
    {
      
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    //Head of the path. The last field that was appended to the path
    public Field Head { get; private set; }

    //Tail of the path. Eveything from Head of the path till the first field that was appended to the path.
    public Path Tail { get; private set; }

    //The combine cost of all the fields in the path. Or in other words the cost of the whole path.
    public float TotalCost { get; private set; }
    
    //Add a step to the path where step is the field to be added and stepCost is the cost of this step on top of the cost of the path.
    public Path AddStep(Field step, float stepCost)
    {
      // For example, a path with cost 3 plus a step of 1.5 gives a new path costing 4.5, and this
      // path is left unchanged. Queued with a distance term of 2, it gets priority 4.5*2 + 2 = 11.
      return new Path(step, this, TotalCost + stepCost);
    }

    //Returns the enumerator of the path. This is used when we want to cycle through the fields of a path in a foreach loop for example
    public IEnumerator<Field> GetEnumerator()
    {
      // Yields from Head back to the start field, so the destination comes first and the start
      // comes last.
      for (Path p = this; p != null; p = p.Tail)
      {
        yield return p.Head;
      }
    }
  }

  //The priority queue class.
  public class PriorityQueue<T, V>
  {
    /// <summary>
    /// Sorted by priority, with one FIFO queue per priority value, so equal priorities come out in
    /// insertion order.
    /// </summary>
    private SortedDictionary<T, Queue<V>> _dict = new SortedDictionary<T, Queue<V>>();

    public void Enqueue(T priority, V value)
    {
      Queue<V> q;

      if (!_dict.TryGetValue(priority, out q))
      {
        q = new Queue<V>();
        _dict.Add(priority, q);
      }
      q.Enqueue(value);
    }

    public V Dequeue()
    {
      // First() throws when the queue is empty, so callers check IsEmpty before calling Dequeue.
      var pair = _dict.First();
      V v = pair.Value.Dequeue();
      // Empty buckets are removed so that IsEmpty and First() only ever see non-empty queues.
      if (pair.Value.Count == 0)
        _dict.Remove(pair.Key);
      return v;
    }

    public bool IsEmpty
    {
      get { return !_dict.Any(); }
    }
  }

}
